using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace EvriRio
{
	/// <summary>
	/// Manipulate enums via reflection in order to access
	/// UiInfoAttributes.
	/// 
	/// They return collections suitable to be used with ComboBox.DataSource.
	/// </summary>

	public class UiInfoManager
	{
		/// <summary>
		/// Attempt to find the enum with the given caption. String comparison is
		/// case insensitive.
		/// </summary>

		public static Enum StringToEnum(Type enumType, string value, Enum defaultValue)
		{
			// Get first char

			string firstChar = ((value == null) || (value.Length == 0))
				? string.Empty
				: value.Substring(0, 1);

			if (value == null)
				return defaultValue;

			// firstChar was taken before lowering, so the AcceptableChars test sees the input's
			// original case.
			value = value.ToLower();

			// For each field the checks run in this order: Description attribute, UiInfo code or
			// acceptable first character, then the member name. The first field that matches in
			// reflection order wins.
			foreach (MemberInfo member in enumType.GetMembers())
			{
				if (member.MemberType != MemberTypes.Field)
					continue;

				DescriptionAttribute descriptionAttribute = (DescriptionAttribute) 
					Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute));

				if  (descriptionAttribute != null)
				{
					if (descriptionAttribute.Description.ToLower() == value)
						return (Enum) Enum.Parse(enumType, member.Name);
				}

				UiInfoAttribute uiInfoAttribute = (UiInfoAttribute) 
					Attribute.GetCustomAttribute(member, typeof(UiInfoAttribute));
			
				if  (uiInfoAttribute != null)
				{
					if (uiInfoAttribute.Code != null)
					{
						// On the AcceptableChars path only firstChar is tested, so the rest of the
						// input is ignored and any text starting with an acceptable character
						// matches.
						if (uiInfoAttribute.Code.ToLower() == value ||

							((uiInfoAttribute.AcceptableChars != null) &&
							 QuarofenStr.CharClass(firstChar, uiInfoAttribute.AcceptableChars)))
						{
							return (Enum) Enum.Parse(enumType, member.Name);
						}
					}
				}

				if (member.Name.ToLower() == value)
					return (Enum) Enum.Parse(enumType, member.Name);
			}

			return defaultValue;
		}

		/// <summary>
		/// Attempt to convert an enum item to string.
		/// </summary>

		public static string EnumToString(Type enumType, Enum value)
		{
			// A value with no name of its own, such as a combination or an undefined number, finds
			// no member, so null is returned.
			MemberInfo[] members = enumType.GetMember(value.ToString());
			if ((members == null) || (members.Length == 0))
				return null;

			// A Description attribute takes precedence over a UiInfo code, matching the order
			// StringToEnum checks.
			var attrib = (DescriptionAttribute) 
				Attribute.GetCustomAttribute(members[0], typeof(DescriptionAttribute));
			
			if  (attrib != null)
				return attrib.Description;
			else
			{
				UiInfoAttribute attrib2 = (UiInfoAttribute) 
					Attribute.GetCustomAttribute(members[0], typeof(UiInfoAttribute));
			
				if  ((attrib2 != null) && (attrib2.Code != null))
					return attrib2.Code;
				else
					return value.ToString();
			}
		}

		/// <summary>
		/// Return the values of an enum type along with their associated UI
		/// info related attribute.
		/// 
		/// This method is intended for data binding.
		/// 
		/// May return null if the enum has no items.
		/// </summary>

		public static QuarofenDropDownListOptions GetDropDownListOptions(Type enumType)
		{
			QuarofenDropDownListOptions result = new QuarofenDropDownListOptions();

			FieldInfo[] members = enumType.GetFields();
			foreach (FieldInfo member in members)
			{	
				// Skips the enum's special-name backing field so that only declared members are
				// listed.
				if (member.IsSpecialName)
					continue;

				string id = member.Name;
				string description = member.Name;

				// The id switches to the UiInfo code only when there is no Description attribute;
				// for example, [UiInfo("CA", "Cash")] Cash gives id "CA" and description "Cash".
				object[] uiInfos = member.GetCustomAttributes(typeof(DescriptionAttribute), true);
				if ((uiInfos != null) && (uiInfos.Length > 0))
				{
					description = ((DescriptionAttribute) uiInfos[0]).Description;
				}
				else
				{
					uiInfos = member.GetCustomAttributes(typeof(UiInfoAttribute), true);
					if ((uiInfos != null) && (uiInfos.Length > 0))
					{
						UiInfoAttribute uiInfo = (UiInfoAttribute) uiInfos[0];

						if (uiInfo.Code != null)
							id = uiInfo.Code;

						if (uiInfo.Description != null)
							description = uiInfo.Description;
					}
				}

				result.Add(id, description);
			}
			return result;
		}

		/// <summary>
		/// Return the enum captions.
		/// </summary>

		public static List<string> GetCaptions(Type enumType)
		{
			List<string> captions = new List<string>();

			FieldInfo[] members = enumType.GetFields();
			foreach (FieldInfo member in members)
			{
				if (member.IsSpecialName)
					continue;

				// Only UiInfo descriptions are read here; a Description attribute is not
				// consulted, unlike in GetDropDownListOptions.
				object[] attributes = member.GetCustomAttributes(typeof(UiInfoAttribute), true);
				UiInfoAttribute uiinfo = null;
				if (attributes != null && attributes.Length > 0)
					uiinfo = attributes[0] as UiInfoAttribute;

				if (uiinfo == null || uiinfo.Description == null)
				{
					// If not previous resort to the member name
					
					captions.Add(member.Name);
				}
				else
				{
					captions.Add(uiinfo.Description);
				}
			}

			return captions;
		}

		/// <summary>
		/// Return the UiInfoAttribute of an enum value or null if not found.
		/// The code of the enum can be found in the value's toString function.
		/// 
		/// For demonstration purposes let's assume a Payment Type enum which
		/// includes the attributes for code and description:
		/// 
		/// 	public enum PaymentType
		/// 	{
		/// 		[UiInfo("CA", "Cash")] Cash,
		/// 		[UiInfo("CH", "COD Check")] CODCheck,
		/// 		[UiInfo("CD", "Credit Card")] CreditCard,
		/// 	}
		/// 
		/// The caller could then use the uiinfo in a switch:
		/// 
		/// PaymentType payType = PaymentType.CreditCard;
		///
		///	UiInfoAttribute uiInfo = GetUiInfo(payType);
		/// switch (uiInfo.Code)
		/// {
		/// 	case "CA":
		/// 		break;
		/// 
		/// 	case "CH":
		/// 		break;
		/// 
		/// 	case "CD":
		/// 		break;
		/// }
		///
		/// or simply
		///
		///	PaymentType payType = PaymentType.CreditCard;
		/// UiInfoAttribute uiInfo = GetUiInfo(payType);
		/// QuarofenConsole.WriteLine(uiInfo.Code);
		/// </summary>

		public static UiInfoAttribute GetUiInfo(Enum value)
		{
			FieldInfo[] members = value.GetType().GetFields();
			foreach (FieldInfo member in members)
			{
				if (member.IsSpecialName)
					continue;

				// Matching is by name, so a value with no name of its own returns null.
				if (member.Name != value.ToString())
					continue;

				object[] uiInfos = member.GetCustomAttributes(typeof(UiInfoAttribute), true);
				if (uiInfos == null || uiInfos.Length == 0)
					return null;

				return (UiInfoAttribute) uiInfos[0];
			}

			return null;
		}

		/// <summary>
		/// Wrapper JIC GetUiInfo returns null.
		/// </summary>

		public static string GetCode(Enum value)
		{
			UiInfoAttribute uiInfo = GetUiInfo(value);
			
			// A UiInfo attribute built without a code still returns null here, not the name.
			if (uiInfo != null)
				return uiInfo.Code;
			else
				return value.ToString();
		}

		public static string GetDescription(Enum value)
		{
			UiInfoAttribute uiInfo = GetUiInfo(value);

			// This returns null when the attribute was built without a description.
			if (uiInfo != null)
				return uiInfo.Description;
			else
				return value.ToString();
		}
	}
}
