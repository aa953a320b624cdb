/*
 * Base for providers that give each report a role named by putting a fixed prefix before the
 * report name. Subclasses supply the three event handlers and call GetRoleName to find the role a
 * report maps to.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talrenia.TelerikReporting.Abstractions;

/// <summary>
/// Report access provider that maps each report to the role <c>{rolePrefix}{reportName}</c>.
/// </summary>
public abstract class RolePrefixReportAccessProvider : IReportAccessProvider
{
    private readonly string _rolePrefix;

    protected RolePrefixReportAccessProvider(string rolePrefix)
    {
        _rolePrefix = rolePrefix;
    }

    /// <summary>
    /// Plain concatenation with no separator added: the prefix "Report: " and the report "Sales"
    /// give "Report: Sales".
    /// </summary>
    protected string GetRoleName(string reportName) => _rolePrefix + reportName;

    public abstract Task OnReportCreatedAsync(string reportName, CancellationToken cancellationToken = default);

    public abstract Task OnReportRenamedAsync(string oldReportName, string newReportName, CancellationToken cancellationToken = default);

    public abstract Task OnReportDeletedAsync(string reportName, CancellationToken cancellationToken = default);
}
