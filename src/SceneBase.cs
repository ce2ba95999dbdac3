/*
 * Subclasses hook into scene start and teardown through OnAwake and OnSceneDestroy instead of
 * overriding the Unity Awake or OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// SceneBase基类为场景脚本最上层脚本，所有场景流程基于此脚本来实现。
/// 在Awake()将自身枷锁到全局变量中：ManagerScene.CurScene
/// 可在子类中游戏场景中切换使用OnAwake()
/// 
/// 场景切换流程：
/// ManagerScene.CurScene->OnSceneDestroy()
/// ManagerScene.CurScene->OnAwake()
/// 
/// </summary>
public abstract class SceneBase : MonoBehaviour
{
	public Transform UIRoot;



	// Use this for initialization
	protected void  Awake()
	{
		// Set before OnAwake runs, so a subclass hook can already read ManagerScene.CurScene.
		ManagerScene.CurScene = transform;
		Debug.Log ("Awake!!");
        OnAwake();
	}

    protected void OnDestroy()
    {
        OnSceneDestroy();
    }

    virtual protected void OnAwake()
    {
    }

    virtual protected void OnSceneDestroy()
    {
    }
}
