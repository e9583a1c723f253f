/*
 * Turns a contact number type into the localisation key for its label, for use in bindings.
 */
using System;
using System.Globalization;
using CyviVex.Controls;
using CyviVex.ECAPI;

namespace Breeze2.Views.Call
{
	internal class NumberTypeToL10nKeyConverter : BaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not a NumberType, including null, gives an empty key rather than a
			// label.
			if (!(value is NumberType))
			{
				return string.Empty;
			}

			var type = (NumberType)value;

			switch (type)
			{
				case NumberType.Email:
					return "contact_number_email";
				case NumberType.Internal:
					return "contact_number_extension";
				case NumberType.Cloud:
					return "contact_number_video";
				case NumberType.Mobile:
					return "contact_number_mobile";
				case NumberType.Work:
					return "contact_number_work";
				case NumberType.Home:
					return "contact_number_home";
			}

			// Any type without its own case, including values outside the enum, gets the
			// "contact_number_other" label.
			return "contact_number_other";
		}
	}
}
