using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ObsaDex.Tests")]
