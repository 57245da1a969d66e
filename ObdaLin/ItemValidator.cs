namespace ObdaLin
{
	public delegate void BoolDelegate(ItemValidator sender, bool Valid);

	/// <summary>
	/// Something that can be validated; Valid is the result of the last Validate, and
	/// AlertValidate tells listeners each time that result is set.
	/// </summary>
	public abstract class ItemValidator
	{
		protected bool m_Valid;

		public event BoolDelegate AlertValidate;

		public bool Valid { get { return m_Valid; } }

		public bool Validate()
		{
			m_Valid = ValidateItem();
			PropogateAlertValidate();
			return m_Valid;
		}

		protected void PropogateAlertValidate()
		{
			if (AlertValidate != null)
				AlertValidate(this, m_Valid);
		}

		protected abstract bool ValidateItem();
	}
}
