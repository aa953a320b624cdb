using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

namespace Talrenia.AspNetCore.Security.AspNetGroups.Data;

/// <summary>
/// The groups, Identity roles and role-group links, as a database context serves them.
/// </summary>
public interface IAspNetGroupsDbContext<TKey, TIdentityKey> where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
{
    DbSet<AspNetGroup<TKey>> AspNetGroups { get; }

    DbSet<IdentityRole<TIdentityKey>> Roles { get; }

    DbSet<AspNetRoleGroupLink<TKey, TIdentityKey>> AspNetRolesGroupsLink { get; }

    int SaveChanges();

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
