/*
 * Keeps one Identity role per report in step with the report's lifecycle. Creating a report adds
 * its role through the role helper and, when an administrator group is configured and found, gives
 * that group the administrator roles. Renaming rewrites the role's name, its normalized name and,
 * where the role type has a writable string Description, its description. Deleting removes the
 * role's group links and then the role. Rename and delete look roles up by exact Name and persist
 * everything with one SaveChangesAsync call on the shared context.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Talrenia.AspNetCore.Security.AspNetGroups.Data;
using Talrenia.AspNetCore.Security.AspNetGroups.Helpers;
using Talrenia.TelerikReporting.Abstractions;

namespace Talrenia.TelerikReporting.AspNetGroups;

/// <summary>
/// Telerik report access provider backed by ASP.NET Core Identity roles.
/// </summary>
/// <remarks>
/// <para>
/// For every report name the provider owns a role <c>{RolePrefix}{name}</c> (default prefix: <c>"View Report - "</c>;
/// e.g. a report <c>Sales</c> maps to the role <c>View Report - Sales</c>). The role is created, renamed and
/// deleted together with the report.
/// </para>
/// <para>
/// Registration:
/// <code>
/// builder.Services.AddAspNetGroupsReportAccess&lt;Guid, Guid&gt;();
/// </code>
/// This replaces any previously registered report access provider.
/// </para>
/// </remarks>
public class AspNetGroupsReportAccessProvider<TKey,TIdentityKey> : RolePrefixReportAccessProvider where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
{
    protected IAspNetGroupsDbContext<TKey, TIdentityKey> Db { get; }
    protected AspNetGroupsReportAccessOptions Options { get; }

    public AspNetGroupsReportAccessProvider(IAspNetGroupsDbContext<TKey,TIdentityKey> db, AspNetGroupsReportAccessOptions options)
        : base(options.RolePrefix)
    {
        Db = db;
        Options = options;
    }

    public override async Task OnReportCreatedAsync(string reportName, CancellationToken cancellationToken = default)
    {
        UserRoleHelper<TKey,TIdentityKey> roleHelper = new UserRoleHelper<TKey, TIdentityKey>(Db);
        // The role name comes from the inherited GetRoleName, built from the prefix passed to the
        // base constructor, and the helper is created fresh on each call over the same context.
        roleHelper.CreateUserRole(GetRoleName(reportName), true);
        // A null or empty group name skips the administrator step, and a configured name that
        // matches no group is ignored without error.
        if (!string.IsNullOrEmpty(Options.AdministratorGroupName))
        {
            var aspNetGroup = await Db.AspNetGroups.FirstOrDefaultAsync(g => g.Name == Options.AdministratorGroupName, cancellationToken);
            if (aspNetGroup != null)
            {
                roleHelper.AssignAdministratorRoles(aspNetGroup.Id);
            }
        }
    }

    public override async Task OnReportRenamedAsync(string oldReportName, string newReportName, CancellationToken cancellationToken = default)
    {
        var oldRoleName = GetRoleName(oldReportName);
        var newRoleName = GetRoleName(newReportName);
        var role = await Db.Roles.FirstOrDefaultAsync(r => r.Name == oldRoleName, cancellationToken);
        if (role is null)
        {
            // With no role under the old name, the new role is created instead, so the report
            // still ends up with a role.
            await OnReportCreatedAsync(newReportName, cancellationToken);
            return;
        }
        role.Name = newRoleName;
        // NormalizedName is updated as well because Identity's role lookups use it, and
        // upper-invariant matches Identity's default normalizer.
        role.NormalizedName = newRoleName.ToUpperInvariant();
        // Reflection lets any role type that has a writable string Description get an updated
        // text, while other role types skip this step.
        var description = role.GetType().GetProperty("Description");
        if (description != null && description.PropertyType == typeof(string) && description.CanWrite)
        {
            description.SetValue(role, $"User can access the Telerik report: {newReportName}");
        }

        await Db.SaveChangesAsync(cancellationToken);
    }

    public override async Task OnReportDeletedAsync(string reportName, CancellationToken cancellationToken = default)
    {
        var roleName = GetRoleName(reportName);
        var role = await Db.Roles.FirstOrDefaultAsync(r => r.Name == roleName, cancellationToken);
        if (role is null)
        {
            return;
        }

        // The links and the role are removed in the same save, so no group link is left pointing
        // at a deleted role id.
        var links = await Db.AspNetRolesGroupsLink.Where(l => l.RoleId.Equals(role.Id)).ToListAsync(cancellationToken);
        Db.AspNetRolesGroupsLink.RemoveRange(links);
        Db.Roles.Remove(role);
        await Db.SaveChangesAsync(cancellationToken);
    }
}
