using System;
using Licensing;

namespace LicenseManagement
{
	public partial class RegisterDialog
	{
		/// <summary>The dialog of product 5 (MivaTo), asking the licence store when it checks a network licence.</summary>
		public RegisterDialog() : this("", 5, new LicenseStore(), false)
		{
		}

		internal RegisterDialog(string license, int nameId, ILicenseStore store, bool evalLicense)
		{
			InitializeComponent();
			this.license = license;
			this.m_nameID = nameId;
			this.licenseStore = store;
			this.evalLicense = evalLicense;
		}

		private partial class WindowOwner
		{
			internal WindowOwner(IntPtr handle)
			{
				this.handle = handle;
			}
		}
	}
}
