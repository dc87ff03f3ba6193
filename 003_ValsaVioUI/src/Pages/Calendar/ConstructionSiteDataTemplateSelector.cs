/*
 * Chooses a list row template by view-model type: construction-site items use ConstructionSite,
 * and their group view models use Header.
 */
using System;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar
{
	[Preserve(AllMembers = true)]
	public class ConstructionSiteDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ConstructionSite { get; set; }

		public DataTemplate Header { get; set; }


		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item is ConstructionSiteItemViewModel)
			{
				return ConstructionSite;
			}
			if (item is ConstructionSiteGroupViewModel)
			{
				return Header;
			}

			// Any other type, or a null item, ends up here; item?.GetType() keeps the message from
			// failing when item is null.
			throw new ArgumentException($"Type {item?.GetType()} is not supported", nameof(item));
		}
	}
}
