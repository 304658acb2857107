namespace Belvarel.Blazor.Components;

// The pages use these names for the same sortable table; all take RichTable's parameters.

public class RichTableGames<T> : RichTable<T>
{
}

public class RichTableCasinos<T> : RichTable<T>
{
}

public class EasyDataTable<T> : RichTable<T>
{
}

public class EasyDataTableSortable<T> : RichTable<T>
{
}
