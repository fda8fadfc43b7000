using System.Runtime.CompilerServices;

// The tool's tests (tests/WinFormsTools.Tests) point the settings at the SQL Server stand-in.
[assembly: InternalsVisibleTo("WinFormsTools.Tests")]
