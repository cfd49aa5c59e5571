// Stand-in for the maker's licence, terms of use and menu services. The licence always refuses:
// there is no current licence and no feature is licensed.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrovel.Api.CalHydra;
using Talrovel.Common.Installation;
using Telerik.Windows.Controls;

namespace Talrovel.Api.CalHydra
{
	public enum LicenseMode { None, Product, V1Pro }

	public enum LicenseFeature { Trinkwasser, Abwasser, Heizung, DruckrohrEntwässerung, Raumbuch }

	public enum CalHydraMenuItem { GutachtenErstellen, ArbeitsblätterErstellen, Projektwechsel, Bauteilcheck, Abgleich, ÖkobilanzErstellen }

	public enum CalHydraTrade { PotableWater, WasteWater, Heating }

	public enum CalculationState { NotCalculated, Calculated }

	public class CalHydraLicense : IDisposable
	{
		public CalHydraLicense(Window owner, Installations installations)
		{
			Installations = installations;
			InstallationInfo = new InstallationInfo { Installation = new Installation { DisplayName = installations.ProductId, Derivat = installations.ProductId } };
		}

		/// <summary>
		/// Always null: no licence is found.
		/// </summary>
		public object CurrentLicense => null;

		public InstallationInfo InstallationInfo { get; }

		public Installations Installations { get; }

		public LicenseMode BlockCalHydraLicense() => LicenseMode.None;

		public LicenseMode GetLicenseType(LicenseFeature feature) => LicenseMode.None;

		public void ShowLicenseManager()
		{
			MessageBox.Show("Es ist keine Lizenz vorhanden.", InstallationInfo.Installation.DisplayName);
		}

		public void Dispose() { }
	}
}

namespace Talrovel.Api.CalHydra.IPC.CalculationStateChanged
{
	public delegate void CalculationStateChangedHandler(CalculationStateChangedEventArgs e);

	public class CalculationStateChangedEventArgs : EventArgs
	{
		public CalculationStateChangedEventArgs(CalHydraTrade trade, CalculationState oldState, CalculationState newState)
		{
			Trade = trade;
			OldState = oldState;
			NewState = newState;
		}

		public CalHydraTrade Trade { get; }
		public CalculationState OldState { get; }
		public CalculationState NewState { get; }
	}
}

namespace Talrovel.Core.TermsOfUseWizard.Views.LicenseAcceptance
{
	/// <summary>
	/// Asks the user to accept the terms of use.
	/// </summary>
	public class LicensesAcceptanceWizard
	{
		/// <summary>
		/// Returns true and sets the timestamp to now when the user accepts. A given timestamp is
		/// shown as the earlier acceptance.
		/// </summary>
		public bool Show(string productName, ref DateTime? timeStampOfAcceptance)
		{
			var text = "Akzeptieren Sie die Nutzungsbedingungen von " + productName + "?";
			if (timeStampOfAcceptance != null)
			{
				text += "\nZuletzt akzeptiert am " + timeStampOfAcceptance.Value + ".";
			}
			if (MessageBox.Show(text, productName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				return false;
			}
			timeStampOfAcceptance = DateTime.Now;
			return true;
		}
	}
}

namespace Talrovel.Core.Calculation.Ui.Extensions
{
	/// <summary>
	/// Shows or hides the menu and toolbar items named after a menu entry.
	/// </summary>
	public static class MenuExtensions
	{
		public static void SetMenuVisible(RadMenu menu, CalHydraMenuItem menuItem, bool visible)
		{
			SetVisible(menu, menuItem, visible);
		}

		public static void SetToolbarVisible(RadToolBar toolBar, CalHydraMenuItem menuItem, bool visible)
		{
			SetVisible(toolBar, menuItem, visible);
		}

		static void SetVisible(ItemsControl items, CalHydraMenuItem menuItem, bool visible)
		{
			foreach (var item in items.Items.OfType<FrameworkElement>())
			{
				if (item.Name == menuItem.ToString())
				{
					item.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
				}
				if (item is ItemsControl inner)
				{
					SetVisible(inner, menuItem, visible);
				}
			}
		}
	}
}
