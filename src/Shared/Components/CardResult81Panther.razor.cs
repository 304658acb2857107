/*
 * Renders a read-only card that shows where wilds sit on a 3-row by 4-column grid for the next
 * spin. It builds the markup directly with RenderTreeBuilder. The parent supplies MemoryWilds
 * through the base class. BuildRenderTree walks the grid row by row, and for each cell draws
 * either a SymbolPicture of the wild symbol or a blank SVG rectangle.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared.Components
{
    public class CardResult81Panther : CardResult81PantherBase
    {
        /// <summary>
        /// Rows and Columns fix the grid size on their own, apart from MemoryWilds, so that array
        /// must hold at least Columns entries or rendering throws IndexOutOfRangeException; any
        /// extra entries are never read.
        /// </summary>
        private const int Rows = 3;
        private const int Columns = 4;
        private const int WildSymbol = 8;
        private const string EmptyCell = "<svg style=\"width:100%;height: 100%\"><rect style=\"width:100%;height: 100%\" fill=\"#FFFFFF\"></rect></svg>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-5");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card card-default");
            builder.AddMarkupContent(6, "<div class=\"card-header\"><h3 class=\"card-title\">Next spin Wilds</h3></div>\n            ");
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "id", "symbolMatrix");
            builder.AddAttribute(9, "class", "table table-bordered");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-body");

            // The sequence numbers inside both loops are the same literals on every pass, because
            // Blazor's diff matches frames by their position in the source, not by iteration.
            for (int row = 0; row < Rows; row++)
            {
                builder.OpenElement(12, "tr");
                for (int column = 0; column < Columns; column++)
                {
                    builder.OpenElement(13, "td");
                    builder.AddAttribute(14, "id", $"symbol-{column}-{row}");
                    builder.AddAttribute(15, "align", "center");

                    // Each MemoryWilds entry is the row index of that column's one wild, so a
                    // column can show at most one wild. For example, {2,0,-1,1} puts wilds at
                    // symbol-0-2, symbol-1-0 and symbol-3-1, and leaves column 2 blank because -1
                    // matches no row.
                    bool isWild = MemoryWilds[column] == row;
                    if (isWild)
                    {
                        builder.OpenComponent<SymbolPicture>(16);
                        builder.AddAttribute(17, "GameName", "81Panther");
                        builder.AddAttribute(18, "Symbol", WildSymbol);
                        builder.AddAttribute(19, "Size", 0);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.AddMarkupContent(20, EmptyCell);
                    }

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // These three closes end the card-body div, the table and the card div, in reverse
            // order of opening; the two closes after the col-7 markup end the col-5 and row divs.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n    <div class=\"col-7\"></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
    public partial class CardResult81PantherBase : ComponentBase
    {
        /// <summary>
        /// The parent component assigns this; while it is still null, rendering throws
        /// NullReferenceException when the first cell is read.
        /// </summary>
        [Parameter] public int[] MemoryWilds { get; set; }
    }

}
