/*
 * The contract SearchControl uses for each page of search parameters. Setup and SetData fill the
 * page from a SearchInfo, GetData writes it back, IsDataValid checks it, HasChanges reports edits,
 * and the two events report changes and the Enter key.
 */
using System;
using LanneTra.Tasks.Helpers;

namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// A page of search parameters shown by SearchControl
    /// </summary>
    public interface ISearchTab
    {
        event ParamChangedDelegate ParamChanged;
        event EnterPressedDelegate EnterPressed;

        SearchTabType TabType { get; }
        string TabName { get; }
        Type SearchParamType { get; }

        bool IsDataValid(bool supressWarnings);
        void Setup(SearchInfo si);
        void GetData(ref SearchInfo si);
        void SetData(SearchInfo si);
        bool HasChanges();
        bool HasChanges(ref SearchInfo si);
    }
}
