/*
 * Keeps a lazily created stack of open panels and sends the back-key message to the most recently
 * pushed one. When no panel is open, it calls SDKManager.Exit instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayerOderManager
{
	private static LayerOderManager _instance;
	
	private List<LayerOderInterface> panels = new List<LayerOderInterface>();
	
	public static LayerOderManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new LayerOderManager();
			_instance.Init();
		}
		return _instance;
	}
	
	private void Init()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_KeyBack", OnKeyBack);
	}
	
	public void Push(LayerOderInterface panel)
	{
		panels.Add(panel);
	}
	
	public void Remove(LayerOderInterface panel)
	{
		panels.Remove(panel);
	}
	
	public void OnKeyBack(object data)
	{
		int count = panels.Count;
		if (count > 0)
		{
			panels[count - 1].OnBack();
		}
		else
		{
			SDKManager.Exit();
		}
	}
}
