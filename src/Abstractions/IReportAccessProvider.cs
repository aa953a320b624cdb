using System.Threading;
using System.Threading.Tasks;

namespace Talrenia.TelerikReporting.Abstractions;

/// <summary>
/// Told by the reporting host of each report's creation, rename and deletion.
/// </summary>
public interface IReportAccessProvider
{
    Task OnReportCreatedAsync(string reportName, CancellationToken cancellationToken = default);

    Task OnReportRenamedAsync(string oldReportName, string newReportName, CancellationToken cancellationToken = default);

    Task OnReportDeletedAsync(string reportName, CancellationToken cancellationToken = default);
}
