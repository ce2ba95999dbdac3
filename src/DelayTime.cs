/*
 * Unity component that pings a fixed host, records the round-trip result in Delay, and sends the
 * next ping one second after each finishes. A successful reply sets the shared
 * HttpNetWork.isConnect to true, and six failures in a row set it to false.
 */
using UnityEngine;

public class DelayTime : MonoBehaviour
{
	private Ping ping;

	public float Delay;

	private int tryTime;

	private int tryLimite = 5;

	private void Start()
	{
		this.SendPing();
	}

	private void Update()
	{
		if (this.ping == null || !this.ping.isDone)
		{
			return;
		}
		this.Delay = this.ping.time;
		// Unity's Ping reports a negative time for a failed ping, so that counts as a miss.
		if (this.Delay < 0f)
		{
			this.tryTime++;
		}
		else
		{
			this.tryTime = 0;
			HttpNetWork.isConnect = true;
		}
		// The finished ping is released before the next one is scheduled.
		this.ping.DestroyPing();
		base.Invoke("SendPing", 1f);
		// With tryLimite at 5, this needs six consecutive misses.
		if (this.tryTime > this.tryLimite)
		{
			HttpNetWork.isConnect = false;
		}
	}

	private void SendPing()
	{
		this.ping = new Ping("www.amazon.cn");
	}
}
