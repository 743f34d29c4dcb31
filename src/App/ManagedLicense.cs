/*
 * Adapts a LicenseContext into a License: key lookup, disposal and the Source property all go
 * through the one context given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace App
{
	internal class LicenseException : Exception
	{
		/// <summary> Class constructor </summary>
		internal LicenseException( Type type, object instance, string message ) : base(message) 
		{
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	internal class ManagedLicense : License
	{
	  private LicenseContext storage;

	  public ManagedLicense( LicenseContext storage )
	  {
		// Not checked for null; a null fails only when LicenseKey or Dispose is later called.
		this.storage = storage;
	  }

	  public override string LicenseKey 
	  { 
		  get
		  {
			  return storage.LicenseKey;
		  }
	  }

	  public override void Dispose()
	  {
		  storage.Dispose();
	  }

	  public LicenseContext Source 
	  { 
		  get
		  {
			  return storage;
		  }
	  }
	}
}
