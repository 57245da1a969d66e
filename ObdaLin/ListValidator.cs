/*
 * Combines child validators into one that is valid only when every child is; each added child's
 * AlertValidate event triggers a recheck of the children's current Valid states, which is then
 * propagated upward.
 */
using System.Collections.Generic;

namespace ObdaLin
{
	public class ListValidator : ItemValidator
	{
		private List<ItemValidator> items = new List<ItemValidator>();

		public ListValidator() {}

		public void Add(ItemValidator iv)
		{
			items.Add(iv);
			iv.AlertValidate += new BoolDelegate(iv_AlertValidate);
			Validate();
		}

		private void iv_AlertValidate(ItemValidator sender, bool Valid)
		{
			bool result = true;
			foreach(ItemValidator iv in items)
			{
				if (!iv.Valid)
				{
					result = false;
					break;
				}
			}
			m_Valid = result;
			PropogateAlertValidate();
		}

		protected override bool ValidateItem()
		{
			bool result = true;
			foreach(ItemValidator iv in items)
			{
				// There is no break here, so every child runs its own Validate even after one
				// fails.
				if (!iv.Validate())
					result = false;
			}
			return result;
		}
	}
}
