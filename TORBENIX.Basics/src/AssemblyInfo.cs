using System.Runtime.InteropServices;

// ProductInfo.GUID and ProductInfo.HashCode read this attribute of the assembly.
[assembly: Guid("5e3b7a52-9c1d-4f0e-8b6a-2d4c7f1a9e30")]

// The tests reach the internal Utf8Checker.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Basics.Tests")]
