/*
 * Renders a card whose table mirrors a 0/1 memory matrix of any size. A cell holding 1 gets a
 * filled SVG rectangle, and every other cell gets a blank one. The grid size comes only from the
 * MemoryMatrix parameter supplied through the base class, and BuildRenderTree transposes it so
 * that each inner array becomes a table column.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BRIVATIA.Bend.Admin.Shared.Components
{
    public class CardResultChainGames : CardResultChainGamesBase
    {
        private const string MarkedCell = "<svg style=\"width:100%;height: 100%\"><rect style=\"width:100%;height: 100%\" fill=\"#FFD700\"></rect></svg>";
        private const string EmptyCell = "<svg style=\"width:100%;height: 100%\"><rect style=\"width:100%;height: 100%\" fill=\"#FFFFFF\"></rect></svg>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-5");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card card-default");
            builder.AddMarkupContent(6, "<div class=\"card-header\"><h3 class=\"card-title\">Memory Matrix</h3></div>\n            ");
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "id", "symbolMatrix");
            builder.AddAttribute(9, "class", "table table-bordered");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-body");

            // MemoryMatrix is column-major: the outer index picks the column, and the row count is
            // taken from the first column. Every column must therefore be at least that long, and
            // an empty outer array throws. For example, {{1,0},{0,0},{0,1}} gives 2 rows of 3
            // cells.
            for (int row = 0; row < MemoryMatrix[0].Length; row++)
            {
                builder.OpenElement(12, "tr");
                for (int column = 0; column < MemoryMatrix.Length; column++)
                {
                    builder.OpenElement(13, "td");
                    builder.AddAttribute(14, "id", $"symbol-{column}-{row}");
                    builder.AddAttribute(15, "align", "center");

                    // Only the exact value 1 is marked, which in the example above is symbol-0-0
                    // and symbol-2-1; values such as 2 or -1 render blank.
                    if (MemoryMatrix[column][row] == 1)
                    {
                        builder.AddMarkupContent(16, MarkedCell);
                    }
                    else
                    {
                        builder.AddMarkupContent(17, EmptyCell);
                    }

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Closes the card-body div, the table and the card div, in the reverse of their
            // opening order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // This markup is added before the col-5 div is closed by the next call, so the order
            // of these last three steps sets where it lands.
            builder.AddMarkupContent(18, "\n    <div class=\"col-7\"></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
    public partial class CardResultChainGamesBase : ComponentBase
    {
        [Parameter] public int[][] MemoryMatrix { get; set; }
    }

}
