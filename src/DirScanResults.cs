/*
 * Pairs a directory path with a list of subtitles to add to the tree and a list of directory
 * paths, storing the given list references unchanged.
 */
using System;
using System.Collections.Generic;



namespace SubHubWpf
{
    public class DirScanResults
    {
        public String _DirectoryPath;
        public List<Subtitle> _ListOfSubtitlesToAddToTree;
        public List<String> _ListOfDirectoriesFound;

        public DirScanResults(String path, List<Subtitle> listOfSubtitlesToAddToTree, List<String> listOfDirectoriesFound)
        {
            _DirectoryPath = path;
            _ListOfSubtitlesToAddToTree = listOfSubtitlesToAddToTree;
            _ListOfDirectoriesFound = listOfDirectoriesFound;
        }
    }
}
