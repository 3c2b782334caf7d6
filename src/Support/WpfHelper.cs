/*
 * Maps a ListView's GridView column headers to the binding path of each column's
 * DisplayMemberBinding. It walks the visual tree, so it finds only headers that are already built
 * there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;

namespace SubHubWpf.Support
{
    class WpfHelper
    {
        // Get all the GridViewColumnHeader headers and put into a dictionary keyed by the column's binding path
        public static Dictionary<string, GridViewColumnHeader> GetGridViewColumnHeaderList(ListView theListView)
        {
            Dictionary<string, GridViewColumnHeader> headerList = new Dictionary<string, GridViewColumnHeader>();
            List<Visual> elementList = new List<Visual>();
            // Collects the headers by a recursive depth-first search from the ListView down.
            FindAllElements( typeof( GridViewColumnHeader ), theListView, elementList );
            foreach (Visual visualElement in elementList)
            {
                GridViewColumnHeader gridViewColumnHeader = visualElement as GridViewColumnHeader;
                // Headers that have no Column, or whose column has no Binding, are skipped.
                if (gridViewColumnHeader.Column != null)
                {
                    Binding colHeaderBind = gridViewColumnHeader.Column.DisplayMemberBinding as Binding;
                    if (colHeaderBind != null)
                    {
                        String bindPath = colHeaderBind.Path.Path;
                        // Dictionary.Add throws if two columns bind the same path.
                        headerList.Add(bindPath, gridViewColumnHeader);
                    }
                }
            }
            return headerList;
        }

        private static void FindAllElements(Type T, Visual root, List<Visual> elementList)
        {
            if (root == null)
            {
                return;
            }

            // The type must match exactly, so subclasses are missed, and the search stops below a
            // match.
            if (T.Equals(root.GetType()))
            {
                elementList.Add(root);
                return;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                // Any child that is not a Visual becomes null and is dropped by the check at the
                // top.
                Visual v = VisualTreeHelper.GetChild(root, i) as Visual;
                FindAllElements(T, v, elementList);
            }
        }
    }
}
