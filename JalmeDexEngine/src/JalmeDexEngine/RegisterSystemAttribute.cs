/*
 * Marks a class for SystemManager to create type_; is_mgr_ chooses the first launch pass.
 */
using System;

namespace JalmeDexEngine
{
	public class RegisterSystemAttribute : Attribute
	{
		public Type type_ = null;
		public bool is_mgr_ = false;

		public RegisterSystemAttribute(Type _type, bool _is_mgr = false)
		{
			this.type_ = _type;
			this.is_mgr_ = _is_mgr;
		}
	}
}
