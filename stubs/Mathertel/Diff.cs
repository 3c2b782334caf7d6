// Stand-in for the Mathertel diff class, which no package registry serves. It holds only the
// members that SubtitleItem.CalculateDiff calls and hands the comparison on to DiffPlex.
using System.Collections.Generic;
using DiffPlex;
using DiffPlex.Model;

namespace Mathertel
{
    public class Diff
    {
        /// <summary>
        /// One changed span: deletedA characters from StartA in the first text were replaced by
        /// insertedB characters from StartB in the second.
        /// </summary>
        public struct Item
        {
            public int StartA;
            public int StartB;
            public int deletedA;
            public int insertedB;
        }

        /// <summary>
        /// Compares the two texts character by character and returns the changed spans in order.
        /// </summary>
        public static Item[] DiffTextLines(string TextA, string TextB, bool ignoreWhitespace)
        {
            DiffResult result = Differ.Instance.CreateCharacterDiffs(TextA, TextB, ignoreWhitespace);
            List<Item> items = new List<Item>();
            foreach (DiffBlock block in result.DiffBlocks)
            {
                Item item = new Item();
                item.StartA = block.DeleteStartA;
                item.deletedA = block.DeleteCountA;
                item.StartB = block.InsertStartB;
                item.insertedB = block.InsertCountB;
                items.Add(item);
            }
            return items.ToArray();
        }
    }
}
