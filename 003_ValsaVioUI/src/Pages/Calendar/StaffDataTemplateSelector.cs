/*
 * Chooses a list row template by view-model type: staff items use Staff, and staff groups use
 * Header.
 */
using System;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar
{
	[Preserve(AllMembers = true)]
	public class StaffDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate Staff { get; set; }

		public DataTemplate Header { get; set; }


		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item is StaffItemViewModel)
			{
				return Staff;
			}
			if (item is StaffGroupViewModel)
			{
				return Header;
			}

			// Any other type, or a null item, ends up here; the null-conditional keeps the message
			// from failing when item is null.
			throw new ArgumentException($"Type {item?.GetType()} is not supported", nameof(item));
		}
	}
}
