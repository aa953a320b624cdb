namespace Talrenia.TelerikReporting.AspNetGroups;

/// <summary>
/// Configuration for <see cref="AspNetGroupsReportAccessProvider{TKey,TIdentityKey}"/>.
/// </summary>
public class AspNetGroupsReportAccessOptions
{
    /// <summary>
    /// Prefix used for report role names ("{prefix}{reportName}"). Default: <c>"View Report - "</c>.
    /// </summary>
    public string RolePrefix { get; set; } = "View Report - ";

    /// <summary>
    /// Optional administrator ASP.NET group that is assigned the administrator roles whenever a new
    /// report role is created (default: <c>"Administrator"</c>). Set to <c>null</c>/empty to disable.
    /// </summary>
    public string AdministratorGroupName { get; set; } = "Administrator";
}
