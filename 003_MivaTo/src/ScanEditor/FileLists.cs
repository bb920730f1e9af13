/*
 * Holds two public arrays, names and paths, both null until assigned.
 */
namespace ScanEditor
{
    internal class FileLists
    {
        public string[] Names;
        public string[] Paths;
    }
}
