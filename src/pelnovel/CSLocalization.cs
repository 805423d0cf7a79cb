namespace pelnovel
{
	/// <summary>The program's texts in the user's language; English is the only language the project has.</summary>
	public class CSLocalization
	{
		public string GetText(string text) => text;
	}
}
