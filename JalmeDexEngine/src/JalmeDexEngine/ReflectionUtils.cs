/*
 * Reads and writes members by name through reflection, searching instance and static, public and
 * non-public members unless other flags are passed. Properties are tried before fields, so a
 * property wins over a field of the same name. A name matching neither is logged, and get_value
 * then returns null, which looks the same as a member holding null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
namespace JalmeDexEngine
{
    public static class ReflectionUtils
    {
        public class ReflectionHandle
        {
            private Type type_ = null;
            private Dictionary<string, FieldInfo> field_dic_ = new Dictionary<string, FieldInfo>();
            public ReflectionHandle(Type t)
            {
                this.type_ = t;
            }
            /// <summary>
            /// Caches each FieldInfo by name, including null for a missing field, so repeated
            /// lookups skip GetField. A missing field yields null.
            /// </summary>
            public System.Object get_field_value(System.Object o, string field)
            {
                FieldInfo field_info = null;
                if(false == this.field_dic_.TryGetValue(field, out field_info))
                {
                    field_info = this.type_.GetField(field, k_AllFlags);
                    this.field_dic_[field] = field_info;
                }
                if (null == field_info)
                    return null;
                return field_info.GetValue(o);
            }
        }
        const BindingFlags k_AllFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object get_value(object target, string member, BindingFlags flags = k_AllFlags)
        {
            var type = target.GetType();
            return get_value(target, type, member, flags);
        }

        /// <summary>
        /// type lets the caller search a chosen type instead of the target's runtime type. For
        /// static members, target may be null here.
        /// </summary>
        public static object get_value(object target, Type type, string member, BindingFlags flags = k_AllFlags)
        {
            var prop = type.GetProperty(member, flags);
            if (prop != null)
                return prop.GetValue(target, null);

            var field = type.GetField(member, flags);
            if (field != null)
                return field.GetValue(target);

            Utils.log_format(string.Format("Could not find member \"{0}\" matching type {1}!", member, type));
            return null;
        }

        public static void set_value(object target, string member, object val, BindingFlags flags = k_AllFlags)
        {
            var type = target.GetType();
            set_value(target, type, member, val, flags);
        }

        public static void set_value(object target, Type type, string member, object val, BindingFlags flags = k_AllFlags)
        {
            var prop = type.GetProperty(member, flags);
            if (prop != null)
            {
                prop.SetValue(target, val);
                return;
            }

            var field = type.GetField(member, flags);
            if (field != null)
            {
                field.SetValue(target, val);
                return;
            }

            Utils.log_format(string.Format("Could not find member \"{0}\" matching type {1}!", member, type));
        }

        /// <summary>
        /// GetCallingAssembly is the assembly of the method that calls get_types, not necessarily
        /// this one. The namespace must match exactly and case-sensitively, so child namespaces are
        /// left out.
        /// </summary>
        public static Type[] get_types(string nameSpace)
        {
            var assembly = Assembly.GetCallingAssembly();
            return assembly.GetTypes().Where(
                    t => string.Equals(t.Namespace, nameSpace, StringComparison.Ordinal)).ToArray();
        }
    }
}
