/*
 * Base class for engine systems. Each constructor stores the new object as the static Instance of
 * T, replacing any earlier one. It then fills five execute orders by looking up the concrete class
 * name in the matching order enums.
 */
using System;

namespace JalmeDexEngine
{
	public class TCoreSystem<T> : ICoreSystem where T : class, new()
	{
		private static T _instance;
		public static T Instance
		{
			get { return TCoreSystem<T>._instance; }
		}

		/// <summary>
		/// Indexed by ESystemInterfaceType cast to int, so those values must be 0 to 4.
		/// </summary>
		private int[] _execute_orders = new int[5];

		public TCoreSystem()
		{
			_instance = this as T;
			InitExecuteOrder();
		}

		/// <summary>
		/// A system named like an enum member takes that member's value. For example, a class Foo
		/// with EUpdateableOrder.Foo = 3 gets update order 3, and a name not found gives 0.
		/// </summary>
		private void InitExecuteOrder()
		{
			string type_name = TCoreSystem<T>._instance.GetType().Name;

			EInitializableOrder initializable_order;
			SetExecuteOrder(ESystemInterfaceType.Initializable, Enum.TryParse(type_name, out initializable_order) ? (int)initializable_order : 0);

			EResetableOrder resetable_order;
			SetExecuteOrder(ESystemInterfaceType.Resetable, Enum.TryParse(type_name, out resetable_order) ? (int)resetable_order : 0);

			EFixedUpdateableOrder fixed_updateable_order;
			SetExecuteOrder(ESystemInterfaceType.FixedUpdateable, Enum.TryParse(type_name, out fixed_updateable_order) ? (int)fixed_updateable_order : 0);

			EUpdateableOrder updateable_order;
			SetExecuteOrder(ESystemInterfaceType.Updateable, Enum.TryParse(type_name, out updateable_order) ? (int)updateable_order : 0);

			ELateUpdateableOrder late_updateable_order;
			SetExecuteOrder(ESystemInterfaceType.LateUpdateable, Enum.TryParse(type_name, out late_updateable_order) ? (int)late_updateable_order : 0);
		}

		public int GetExecuteOrder(ESystemInterfaceType _type)
		{
			return this._execute_orders[(int)_type];
		}

		private void SetExecuteOrder(ESystemInterfaceType _type, int _order)
		{
			this._execute_orders[(int)_type] = _order;
		}
	}
}
