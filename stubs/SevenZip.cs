// Stand-in for the SevenZipSharp library (namespace SevenZip), which the package registry does not
// serve. SystemInformation.cs only imports the namespace and uses none of its types.
namespace SevenZip
{
}
