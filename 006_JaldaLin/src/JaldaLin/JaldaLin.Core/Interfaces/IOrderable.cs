/*
 * Moves an item from one index to another and exposes an OrderChanged event carrying an int.
 */
using System;

namespace JaldaLin
{
	public interface IOrderable
	{
		event Action<int> OrderChanged;

		void ChangeOrdinal(int oldIndex, int newIndex);
	}
}
