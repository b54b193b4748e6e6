/*
 * DMX address control with an entry field, a step size and an int-carrying change event.
 */
using System;

using Xamarin.Forms;

namespace JaldaLin
{
	public interface IDmxAddressControl
	{
		SelmerelEntry AddressEntry { get; }

		event Action<int> ValueChanged;

		int DmxAddress { get; set; }
		int DmxAddressStep { get; set; }
	}
}
