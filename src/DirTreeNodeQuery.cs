/*
 * Holds a DirTreeNode together with a Recursive flag. Both are set by the constructor and can be
 * replaced later through the plain get/set properties.
 */
namespace SubHubWpf
{
    public class DirTreeNodeQuery
    {
        private DirTreeNode _DirTreeNode;
        private bool _Recursive;

        public DirTreeNode DirTreeNode
        {
            get { return _DirTreeNode; }
            set { _DirTreeNode = value; }
        }

        public bool Recursive
        {
            get { return _Recursive; }
            set { _Recursive = value; }
        }

        public DirTreeNodeQuery(DirTreeNode dirTreeNode, bool recursive)
        {
            _DirTreeNode = dirTreeNode;
            _Recursive = recursive;
        }
    }
}
