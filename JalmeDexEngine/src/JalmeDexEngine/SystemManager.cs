/*
 * Creates the engine's core systems and drives their lifecycle. Launch scans for ICoreSystem
 * classes carrying RegisterSystemAttribute and instantiates the attribute's type_. Each instance
 * is filed into a list per implemented interface, those lists are sorted by execute order, and
 * Init is called. This happens twice, first for is_mgr_ systems and then for the rest. Frame
 * callbacks forwarded from GameMain run each list in order only while the state is Ready, and
 * every system call has its own try/catch so one failing system is logged and the others still
 * run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JalmeDexEngine
{
	public class SystemManager : TSingleton<SystemManager>
	{
		private SystemState _system_state;
		public SystemState system_state_ { get { return this._system_state; } }

		public bool is_ready { get { return true; } }

		/// <summary>
		/// The second pass appends to and re-sorts the same lists, so systems from both passes are
		/// ordered together for updates and reset. Only Init is split by pass, through the flag
		/// check in OnInit.
		/// </summary>
		public void Launch()
		{
			LoadAndInitSystem(true);
			LoadAndInitSystem(false);
		}

		private void LoadAndInitSystem(bool _is_init_at_start)
		{
			this.LoadSystem(_is_init_at_start);
			this.ModifySystemInterfaceExecuteOrder();
			this.OnInit(_is_init_at_start);
		}

		private List<ICoreSystem> core_system_list_ = new List<ICoreSystem>();
		private List<IInitializable> initializable_list_ = new List<IInitializable>();
		private List<IResetable> resetable_list_ = new List<IResetable>();
		private List<IFixedUpdateable> fixed_updateable_list_ = new List<IFixedUpdateable>();
		private List<IUpdateable> updateable_list_ = new List<IUpdateable>();
		private List<ILateUpdateable> late_updateable_list_ = new List<ILateUpdateable>();

		//load之前会先扫描有RegisterSystemAttribute的类名
		public void LoadSystem(bool _is_init_at_start)
		{
			// Initializing stops the frame callbacks until OnInit sets Ready.
			this._system_state = SystemState.Initializing;
            // Gives the assembly of LoadSystem's caller; when reached through Launch, that is this
            // class's own assembly.
            var assembly = Assembly.GetCallingAssembly();
            Type[] types = assembly.GetTypes();
            for (int i = 0, length = types.Length; i < length; ++i)
			{
				Type type = types[i];
                // Matches the interface by simple name. A type with no attribute, or whose is_mgr_
                // differs from this pass, is skipped. The instance created is attr.type_, which
                // need not be the scanned type.
                if (type.GetInterface("ICoreSystem") != null)
                {
					RegisterSystemAttribute attr = Attribute.GetCustomAttribute(type, typeof(RegisterSystemAttribute)) as RegisterSystemAttribute;
					if(null != attr && attr.is_mgr_ == _is_init_at_start)
					{
						RegisterSystem(attr.type_);
					}
                }   
            }
        }

        /// <summary>
        /// Types that do not produce an ICoreSystem are ignored. Nothing checks for duplicates, so
        /// registering a type twice puts two instances in every list, and for TCoreSystem
        /// subclasses the later one becomes Instance.
        /// </summary>
        public void RegisterSystem(Type _type)
        {
            ICoreSystem system = Activator.CreateInstance(_type) as ICoreSystem;
            if (system != null)
            {
                RegisterSystem(system);
            }
        }

        /// <summary>
        /// One object can go into several lists; the casts decide which calls it will receive.
        /// </summary>
        public void RegisterSystem(ICoreSystem _system)
        {
            core_system_list_.Add(_system);
            IInitializable initializeable = _system as IInitializable;
            if (initializeable != null)
            {
                initializable_list_.Add(initializeable);
            }
            IResetable resetable = _system as IResetable;
            if (resetable != null)
            {
                resetable_list_.Add(resetable);
            }
            IFixedUpdateable fixed_updateable = _system as IFixedUpdateable;
            if (fixed_updateable != null)
            {
                fixed_updateable_list_.Add(fixed_updateable);
            }
            IUpdateable updateable = _system as IUpdateable;
            if (updateable != null)
            {
                updateable_list_.Add(updateable);
            }
            ILateUpdateable late = _system as ILateUpdateable;
            if (late != null)
            {
                late_updateable_list_.Add(late);
            }
        }

        /// <summary>
        /// Sorts each list ascending by the order the system reports for that interface, e.g.
        /// orders 2, 0, 1 run as 0, 1, 2. List.Sort is not stable, so systems with equal orders
        /// have no guaranteed relative order.
        /// </summary>
        public void ModifySystemInterfaceExecuteOrder()
        {
            initializable_list_.Sort(delegate (IInitializable a, IInitializable b)
                { int ao = (a as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Initializable); int bo = (b as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Initializable); if (ao < bo) return -1; else if (ao == bo) return 0; return 1; });

            resetable_list_.Sort(delegate (IResetable a, IResetable b)
                { int ao = (a as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Resetable); int bo = (b as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Resetable); if (ao < bo) return -1; else if (ao == bo) return 0; return 1; });

            fixed_updateable_list_.Sort(delegate (IFixedUpdateable a, IFixedUpdateable b)
                { int ao = (a as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.FixedUpdateable); int bo = (b as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.FixedUpdateable); if (ao < bo) return -1; else if (ao == bo) return 0; return 1; });

            updateable_list_.Sort(delegate (IUpdateable a, IUpdateable b)
                { int ao = (a as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Updateable); int bo = (b as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.Updateable); if (ao < bo) return -1; else if (ao == bo) return 0; return 1; });

            late_updateable_list_.Sort(delegate (ILateUpdateable a, ILateUpdateable b)
                { int ao = (a as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.LateUpdateable); int bo = (b as ICoreSystem).GetExecuteOrder(ESystemInterfaceType.LateUpdateable); if (ao < bo) return -1; else if (ao == bo) return 0; return 1; });
        }

        /// <summary>
        /// Calls Init only on systems whose attribute flag matches this pass, so first-pass systems
        /// are not initialised again in the second. Systems registered without the attribute never
        /// get Init here. Ready is set even when some Init threw.
        /// </summary>
        public void OnInit(bool _is_init_at_start)
        {
            for (int i = 0, length = initializable_list_.Count; i < length; ++i)
            {
                try
                {
                    IInitializable system = initializable_list_[i];
					RegisterSystemAttribute attr = Attribute.GetCustomAttribute(system.GetType(), typeof(RegisterSystemAttribute)) as RegisterSystemAttribute;
					if (null != attr && attr.is_mgr_ == _is_init_at_start)
                    {
                        system.Init();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnInit)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }

            this._system_state = SystemState.Ready;
        }

        /// <summary>
        /// Shutdown blocks later frame callbacks. Release is called on every initializable system,
        /// in ascending init order, whether or not it received Init.
        /// </summary>
        public void OnRelease()
        {
            this._system_state = SystemState.Shutdown;

            for (int i = 0, length = initializable_list_.Count; i < length; ++i)
            {
                try
                {
                    IInitializable system = initializable_list_[i];
                    system.Release();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnRelease)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }
        }

        /// <summary>
        /// Frame callbacks are skipped while Resetting. Ready is restored afterwards even if a
        /// Reset threw.
        /// </summary>
        public void OnReset()
        {
            this._system_state = SystemState.Resetting;

            for (int i = 0, length = resetable_list_.Count; i < length; ++i)
            {
                try
                {
                    IResetable system = resetable_list_[i];
                    system.Reset();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnReset)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }

            this._system_state = SystemState.Ready;
        }

        public void OnFixedUpdate()
        {
            // Does nothing unless Ready, so it is idle while initializing, while resetting and
            // after shutdown.
            if (this._system_state != SystemState.Ready) return;

            // The count is read before the loop, so a system added during a call is first run on
            // the next frame.
            for (int i = 0, length = fixed_updateable_list_.Count; i < length; ++i)
            {
                try
                {
                    IFixedUpdateable system = fixed_updateable_list_[i];
                    system.FixedUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnFixedUpdate)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }
        }

        public void OnUpdate()
        {
            if (this._system_state != SystemState.Ready) return;

            for (int i = 0, length = updateable_list_.Count; i < length; ++i)
            {
                try
                {
                    IUpdateable system = updateable_list_[i];
                    system.Update();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnUpdate)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }
        }

        public void OnLateUpdate()
        {
            if (this._system_state != SystemState.Ready) return;

            for (int i = 0, length = late_updateable_list_.Count; i < length; ++i)
            {
                try
                {
                    ILateUpdateable system = late_updateable_list_[i];
                    system.LateUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[SystemManager](OnLateUpdate)Message = {0},\nStackTrace = {1}!\n", e.Message, e.StackTrace));
                }
            }
        }
    }
}
