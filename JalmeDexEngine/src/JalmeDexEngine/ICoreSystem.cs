/*
 * Lifecycle phases a core system can join, one interface per phase, a set of system states, and a
 * per-phase execution order query.
 */
namespace JalmeDexEngine
{
	public enum ESystemInterfaceType
	{
		Initializable,
		Resetable,
		FixedUpdateable,
		Updateable,
		LateUpdateable,
	}

	public enum SystemState
	{
		Initializing,
		Ready,
		Resetting,
		Shutdown,
	}

	public interface ICoreSystem
	{
		int GetExecuteOrder(ESystemInterfaceType _type);
	}

	public interface IInitializable
	{
		void Init();
		void Release();
	}

	public interface IResetable
	{
		void Reset();
	}

	public interface IFixedUpdateable
	{
		void FixedUpdate();
	}

	public interface IUpdateable
	{
		void Update();
	}

	public interface ILateUpdateable
	{
		void LateUpdate();
	}
}
