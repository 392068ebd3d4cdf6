using System.ComponentModel;
using Zenvatix.Apps.Generic.Model;
using Zenvatix.Apps.Generic.Utility;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	/// <summary>
	/// ViewModel for the register product dialog. Registering and releasing are the licence
	/// provider's; this shows their outcome.
	/// </summary>
	public class RegisterProductViewModel : ViewModelBase
	{
		private string _productKey = string.Empty;
		private bool _isProductKeyWellFormed;

		public string ProductKey
		{
			get { return _productKey; }
			set { _productKey = value; RaisePropertyChanged("ProductKey"); }
		}

		/// <summary>
		/// Ticks when the key text has the form of a product key.
		/// </summary>
		public bool IsProductKeyWellFormed
		{
			get { return _isProductKeyWellFormed; }
			private set { _isProductKeyWellFormed = value; RaisePropertyChanged("IsProductKeyWellFormed"); }
		}

		/// <summary>
		/// The holder of the active licence, as the dialog shows it.
		/// </summary>
		public ZenvatixLicence Licence
		{
			get { return CoreDataSingleton.Instance.ActiveLicence; }
		}

		public void RefreshProductTick(string key)
		{
			ProductKey = key;
			IsProductKeyWellFormed = ZenvatixLicenceProvider.IsWellFormedKey(key);
		}

		public void Register()
		{
			string reason;

			if (ZenvatixLicenceProvider.Register(ProductKey, out reason))
			{
				RefreshLicence();
				MessageDialog.Show("Product Registered", "Theme Creator is registered to " + Licence.LicencedIndividual + ".", Licence.LicencedCompany, MessageIcon.None);
			}
			else
			{
				MessageDialog.Show("Registration Failed", "The product key could not be registered.", reason, MessageIcon.Error);
			}
		}

		public void Deregister()
		{
			string reason;

			if (ZenvatixLicenceProvider.Release(out reason))
			{
				RefreshLicence();
				MessageDialog.Show("Product Deregistered", "The product key was released from this machine.", "Theme Creator now runs in unlicenced mode.", MessageIcon.None);
			}
			else
			{
				MessageDialog.Show("Deregistration Failed", "The product key could not be released.", reason, MessageIcon.Error);
			}
		}

		/// <summary>
		/// Validates the licence again, so that the program runs under the one now on file.
		/// </summary>
		private void RefreshLicence()
		{
			CoreDataSingleton.Instance.ActiveLicence = (ZenvatixLicence)LicenseManager.Validate(typeof(MainWindow), this);
			RaisePropertyChanged("Licence");
		}
	}
}
