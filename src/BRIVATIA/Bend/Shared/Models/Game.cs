namespace BRIVATIA.Bend.Shared.Models
{
    public class Game
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
        public bool Enabled { get; set; }
        public int BetSetDefinitionId { get; set; }

        /// <summary>
        /// Comma-separated filter names.
        /// </summary>
        public string EnabledFilters { get; set; }
    }

    public class GamePatch
    {
        public string Name { get; set; }
        public int BetSetDefinitionId { get; set; }
        public bool Enabled { get; set; }
        public string Filters { get; set; }
    }

    public class BetSetDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Plugin
    {
        public string PackageName { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Error carried in the Fault property of an error reply.
    /// </summary>
    public class ApiError
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The parameter type of API.SetMultigameSettingToLocalStorage, which nothing calls; no member
    /// is used.
    /// </summary>
    public class MultigameChoice
    {
    }
}
