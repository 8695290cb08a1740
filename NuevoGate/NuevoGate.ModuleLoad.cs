public partial class NuevoGate
{
	// The module constructor the C++/CLI compiler emits: the module loads
	// (LanguageSupport) before the production wizard's first NuevoGate.
	unsafe static NuevoGate()
	{
		CrtImplementationDetails.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		try
		{
			// DestructLanguageSupport runs even if this throws, and the exception still escapes
			// the static constructor.
			Module1.InitializeLanguageSupport(&languageSupport);
		}
		finally
		{
			Module1.DestructLanguageSupport(&languageSupport);
		}
	}
}
