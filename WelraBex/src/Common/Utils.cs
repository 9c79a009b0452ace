/*
 * Small UI helpers: one passes a hex colour string to the theme, the other builds a multi-line
 * address block.
 */
using System;
using System.Windows.Media;

namespace WelraBex.Common;

public static class Utils
{
	public static Color GetColorFromHexString(string hexColorText)
	{
		return CogUiFramework.CogUiBase.CogWindow.CogTheme.GetColorFromHexString(hexColorText);
	}

	/// <summary>
	/// Lines join with newlines, and city, state and zip share one line with separators chosen by
	/// which parts exist. For example, line1 "A", city "C" and zip "Z" give "A", then "C, Z". With
	/// no city, state or zip there is no trailing newline, and with no address lines but a city the
	/// result starts with a newline.
	/// </summary>
	public static string MakeAddressBlock(string addressLine1, string addressLine2, string city, string state, string zip)
	{
		// Address
		string addr = "";
		if (!string.IsNullOrEmpty(addressLine1)) addr = addressLine1 ?? "";
		if (!string.IsNullOrEmpty(addressLine2)) addr = (string.IsNullOrEmpty(addressLine1) ? addressLine2 : addressLine1 + Environment.NewLine + addressLine2) ?? "";
		if (string.IsNullOrEmpty(city) && string.IsNullOrEmpty(state) && string.IsNullOrEmpty(zip)) return addr;

		addr += Environment.NewLine;
		
		// City State Zip
		if (!string.IsNullOrEmpty(city)) addr += city;
		if (!string.IsNullOrEmpty(state)) addr = !string.IsNullOrEmpty(city) ? addr + ", " + state : addr + state;
		if (!string.IsNullOrEmpty(zip)) addr = !string.IsNullOrEmpty(state) ? addr + " " + zip : !string.IsNullOrEmpty(city) ? addr + ", " + zip : addr+zip;
		
		return addr;
	}
}
