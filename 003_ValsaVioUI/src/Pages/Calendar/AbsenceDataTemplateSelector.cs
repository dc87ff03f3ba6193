/*
 * Chooses a list row template by view-model type: absence items use Absence, and absence groups
 * use Header.
 */
using System;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar.Items;
using Xamarin.Forms;

namespace ValsaVio.UI.Pages.Calendar
{
	[Preserve(AllMembers = true)]
	public class AbsenceDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate Absence { get; set; }

		public DataTemplate Header { get; set; }


		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item is AbsenceViewModel)
			{
				return Absence;
			}
			if (item is AbsenceGroupViewModel)
			{
				return Header;
			}

			// Any other type, or a null item, ends up here; the null-conditional keeps the message
			// from failing when item is null.
			throw new ArgumentException($"Type {item?.GetType()} is not supported", nameof(item));
		}
	}
}
