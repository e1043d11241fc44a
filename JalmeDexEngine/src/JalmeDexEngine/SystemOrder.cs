/*
 * Per-phase order values for three systems; all five phases use one ranking: EventMgr 1,
 * SceneManager 2, XLuaManager 3.
 */
namespace JalmeDexEngine
{
	//系统按类名取执行顺序，值小的先执行
	public enum EInitializableOrder
	{
		EventMgr = 1,
		SceneManager = 2,
		XLuaManager = 3,
	}

	public enum EResetableOrder
	{
		EventMgr = 1,
		SceneManager = 2,
		XLuaManager = 3,
	}

	public enum EFixedUpdateableOrder
	{
		EventMgr = 1,
		SceneManager = 2,
		XLuaManager = 3,
	}

	public enum EUpdateableOrder
	{
		EventMgr = 1,
		SceneManager = 2,
		XLuaManager = 3,
	}

	public enum ELateUpdateableOrder
	{
		EventMgr = 1,
		SceneManager = 2,
		XLuaManager = 3,
	}
}
