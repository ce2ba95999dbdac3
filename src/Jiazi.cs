/*
 * Places box transforms at shuffled slots of a three-by-three grid and flashes an effect wherever
 * a message asks. The constructor fills nine local positions. Start shuffles them, gives one to
 * each box, then moves the whole object to the configured target distance along z. Awake
 * subscribes OnShowBox to "Msg_ShowBoxEff" and OnDestroy unsubscribes it. Each message shows the
 * effect at the sent position, and a coroutine hides it 0.8 real-time seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;



public class Jiazi : MonoBehaviour
{
	/// <summary>
	/// Nine slots: x is -1, 0 or 1 and z is 2.1, 1.26 or 0.42, so the rows are 0.84 apart.
	/// </summary>
	private List<Vector3> pos;
	public List<Transform> boxs;
	public Transform boxeff;
	public EllipsoidParticleEmitter emit;
	public Jiazi()
	{
		List<Vector3> list = new List<Vector3>();
		list.Add(new Vector3(-1f, 0f, 2.1f));
		list.Add(new Vector3(0f, 0f, 2.1f));
		list.Add(new Vector3(1f, 0f, 2.1f));
		list.Add(new Vector3(-1f, 0f, 1.26f));
		list.Add(new Vector3(0f, 0f, 1.26f));
		list.Add(new Vector3(1f, 0f, 1.26f));
		list.Add(new Vector3(-1f, 0f, 0.42f));
		list.Add(new Vector3(0f, 0f, 0.42f));
		list.Add(new Vector3(1f, 0f, 0.42f));
		this.pos = list;
		this.boxs = new List<Transform>();
	}
	public void Awake()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ShowBoxEff", new Msg.MsgDelegate(this.OnShowBox));
	}
	public void OnDestroy()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ShowBoxEff", new Msg.MsgDelegate(this.OnShowBox));
	}
	private void Start()
	{
		this.Reshuffle<Vector3>(this.pos);
		// Boxes are indexed into pos, so boxs must hold at most nine entries.
		int count = this.boxs.Count;
		for (int i = 0; i < count; i++)
		{
			this.boxs[i].localPosition = this.pos[i];
		}
		float z = (float)SingleGameConfig.config.TargetDistance;
		base.transform.position = new Vector3(0f, 0f, z);
	}
	private void Update()
	{
	}
	public void Reshuffle<T>(List<T> listtemp)
	{
		System.Random random = new System.Random();
		for (int i = 0; i < listtemp.Count; i++)
		{
			// Swaps a random pick from the first Count - i entries into the last unfilled slot.
			// With 9 items, pass 0 picks from 0..8 and fills index 8, and pass 1 picks from 0..7
			// and fills index 7.
			int index = random.Next(0, listtemp.Count - i);
			T value = listtemp[index];
			listtemp[index] = listtemp[listtemp.Count - 1 - i];
			listtemp[listtemp.Count - 1 - i] = value;
		}
	}
	public void OnShowBox(object data)
	{
		// The payload must be a boxed Vector3, or the cast throws.
		Vector3 position = (Vector3)data;
		this.boxeff.gameObject.SetActive(true);
		this.boxeff.position = position;
		base.StartCoroutine(this.DelayHideEff());
	}
	public IEnumerator DelayHideEff()
	{
		yield return new WaitForSecondsRealtime(0.8f);
		this.boxeff.gameObject.SetActive(false);
		yield break;
	}
}
