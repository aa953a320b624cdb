/*
 * Extends the Identity schema with a group table and a role-group link table. It also serves them
 * through the groups interface, so helpers can work against that interface alone.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Talrenia.AspNetCore.Security.AspNetGroups.Data;

/// <summary>
/// Identity schema with the tables AspNetGroups and AspNetRolesGroupsLink. Register it with
/// AddDbContext and as <see cref="IAspNetGroupsDbContext{TKey,TIdentityKey}"/>.
/// </summary>
public class AspNetGroupsDbContext<TKey, TIdentityKey> : IdentityDbContext<IdentityUser<TIdentityKey>, IdentityRole<TIdentityKey>, TIdentityKey>, IAspNetGroupsDbContext<TKey, TIdentityKey>
    where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
{
    /// <summary>
    /// Takes the non-generic DbContextOptions, so a derived context such as the test one can pass
    /// its own options straight through.
    /// </summary>
    public AspNetGroupsDbContext(DbContextOptions options) : base(options)
    {
    }

    /// <summary>
    /// Expression-bodied, so each read calls Set&lt;T&gt; and gets the context's set for the type
    /// instead of a stored field.
    /// </summary>
    public DbSet<AspNetGroup<TKey>> AspNetGroups => Set<AspNetGroup<TKey>>();

    public DbSet<AspNetRoleGroupLink<TKey, TIdentityKey>> AspNetRolesGroupsLink => Set<AspNetRoleGroupLink<TKey, TIdentityKey>>();

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call comes first, so Identity's user and role tables are configured before the
        // extra entities are added.
        base.OnModelCreating(builder);
        builder.Entity<AspNetGroup<TKey>>().ToTable("AspNetGroups");
        builder.Entity<AspNetRoleGroupLink<TKey, TIdentityKey>>(link =>
        {
            link.ToTable("AspNetRolesGroupsLink");
            // The link class has no Id property, so this composite key is what lets EF track it.
            // The pair also keeps a group from holding the same role twice.
            link.HasKey(l => new { l.RoleId, l.GroupId });
        });
    }
}
