/*
 * Creates T lazily on the first Instance read and returns that same object afterwards.
 */
using System;

namespace JalmeDexEngine
{
	public class TSingleton<T> where T : class, new()
	{
		private static T _instance;
		public static T Instance
		{
			get
			{
				if (_instance == null) TSingleton<T>._instance = Activator.CreateInstance(typeof(T)) as T;
				return TSingleton<T>._instance;
			}
		}
	}
}
