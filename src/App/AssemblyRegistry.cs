using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace App
{
	/// <summary>
	/// Licence provider of the grid: hands out a ManagedLicense over the LicenseContext registered for
	/// a type. A context without a key takes the key saved for the type in the resources of a
	/// registered assembly, if there is one.
	/// </summary>
	internal class AssemblyRegistry : LicenseProvider
	{
		private static readonly Hashtable contexts = new Hashtable();
		private static readonly ArrayList assemblies = new ArrayList();

		internal static void Register(Type type, LicenseContext context)
		{
			contexts[type] = context;
		}

		internal static void Register(Assembly assembly)
		{
			if (!assemblies.Contains(assembly)) assemblies.Add(assembly);
		}

		public override License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			LicenseContext registered = (LicenseContext)contexts[type];
			if (registered == null) return null;
			foreach (Assembly assembly in assemblies)
			{
				if (string.IsNullOrEmpty(registered.LicenseKey)) registered.LicenseKey = context.GetSavedLicenseKey(type, assembly);
			}
			return new ManagedLicense(registered);
		}
	}
}
