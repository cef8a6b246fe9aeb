namespace Dk.Zentevia.Tax.SAPro
{
	internal interface ISaProCommand
	{
		/// <summary>
		/// Runs the command's action; it takes no input and returns nothing.
		/// </summary>
		void Execute();
	}
}
