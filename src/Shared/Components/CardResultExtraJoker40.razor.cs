/*
 * Renders a read-only card for a 4-row by 5-column grid that shows which whole columns are wild on
 * the next spin, built directly with RenderTreeBuilder. MemoryWilds arrives through the base class
 * as one flag per column. BuildRenderTree walks rows, then columns, and draws a SymbolPicture of
 * the wild symbol in every cell of a flagged column, or a blank SVG rectangle otherwise.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared.Components
{
    public class CardResultExtraJoker40 : CardResultExtraJoker40Base
    {
        /// <summary>
        /// Because the size is fixed, MemoryWilds needs at least Columns entries; fewer entries
        /// throw during rendering, and extra ones are ignored.
        /// </summary>
        private const int Rows = 4;
        private const int Columns = 5;
        private const int WildSymbol = 9;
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

            // The loop literals 12 to 20 repeat on every pass, since Blazor ties sequence numbers
            // to the source position and not to the cell.
            for (int row = 0; row < Rows; row++)
            {
                builder.OpenElement(12, "tr");
                for (int column = 0; column < Columns; column++)
                {
                    builder.OpenElement(13, "td");
                    builder.AddAttribute(14, "id", $"symbol-{column}-{row}");
                    builder.AddAttribute(15, "align", "center");

                    // A 1 flags the whole column, so the same test passes on every row. For
                    // example, {0,1,0,0,1} fills columns 1 and 4, giving 8 wild cells out of 20,
                    // and any value other than 1 leaves its column blank.
                    bool isWildColumn = MemoryWilds[column] == 1;
                    if (isWildColumn)
                    {
                        builder.OpenComponent<SymbolPicture>(16);
                        builder.AddAttribute(17, "GameName", "ExtraJoker40");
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

            // The three closes end the card-body div, the table and the card div; the two after
            // the col-7 markup end the col-5 and row divs.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n    <div class=\"col-7\"></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
    public partial class CardResultExtraJoker40Base : ComponentBase
    {
        [Parameter] public int[] MemoryWilds { get; set; }
    }

}
