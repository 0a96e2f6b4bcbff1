/*
 * Holds an ordered set of marketing lists with a cursor, so a caller can work through them one at
 * a time and keep the remainder. Load rebuilds the set from text with one "ID: <guid>, Name:
 * <name>" line per list. CurrentList, HasLists and SetNext move through it, and ProcessedLists and
 * UnprocessedLists split it at the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telrevia.CRM.Plugins.Common;
using Telrevia.CRM.Plugins.Common.Enums;
using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Helpers
{
    public class ListsHelper
    {
        private readonly List<MarketingListEntity> _lists;
        /// <summary>
        /// Position of CurrentList. It starts at 0 and only grows, through SetNext.
        /// </summary>
        private int _currentListIndex;

        private ListsHelper()
        {
            _lists = new List<MarketingListEntity>(0);
        }

        /// <summary>
        /// Keeps the caller's list object itself, so AddListsAtTop also changes that list.
        /// </summary>
        public ListsHelper(List<MarketingListEntity> lists)
        {
            _lists = lists;
        }

        public MarketingListEntity CurrentList => HasLists ? _lists[_currentListIndex] : null;

        public IEnumerable<MarketingListEntity> AllLists => _lists;

        public IEnumerable<MarketingListEntity> UnprocessedLists => _lists.Skip(_currentListIndex);

        /// <summary>
        /// Copied with ToList, unlike UnprocessedLists, which is evaluated lazily and so sees later
        /// inserts.
        /// </summary>
        public IEnumerable<MarketingListEntity> ProcessedLists => _lists.Take(_currentListIndex).ToList();

        /// <summary>
        /// False when there are no lists, or once SetNext has moved past the last one, e.g. index 3
        /// with 3 lists.
        /// </summary>
        public bool HasLists => _lists.Count != 0 && !(_currentListIndex > _lists.Count - 1);

        public static ListsHelper Load(string lines)
        {
            if (string.IsNullOrEmpty(lines))
            {
                return new ListsHelper();
            }

            var lists = new List<MarketingListEntity>();

            var newLine = Utilities.GetNewLine(LineDelimeter.Text);
            var splittedLines = lines.Split(new[] { newLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var splittedLine in splittedLines)
            {
                // line, as MarketingListEntity.ToString writes it:
                // "ID: f150d2b4-6f7c-4f0a-bccf-fefe32c9f886, Name: Name1"
                var guid = splittedLine.Substring(4, 36);
                // The name starts after "ID: " (4 chars), the GUID (36) and ", Name: " (8), so at
                // 4 + 36 + 8 = 48. A line shorter than that makes Substring throw.
                var name = splittedLine.Substring(48);
                var success = Guid.TryParse(guid, out Guid result);
                if (success && !string.IsNullOrEmpty(name))
                {
                    var list = new MarketingListEntity(result, name);
                    lists.Add(list);
                }
            }

            return new ListsHelper(lists);
        }

        /// <summary>
        /// Inserts given lists at top, skipping empty one
        /// </summary>
        /// <param name="lists"></param>
        public void AddListsAtTop(IEnumerable<MarketingListEntity> lists)
        {
            foreach (var list in lists)
            {
                if (list != null)
                {
                    // Inserting each one at index 0 reverses them: [A, B] gives [B, A, ...]. The
                    // cursor is not shifted, so CurrentList becomes whatever now sits at its
                    // index.
                    _lists.Insert(0, list);
                }
            }
        }

        public void SetNext()
        {
            _currentListIndex++;
        }
    }
}
