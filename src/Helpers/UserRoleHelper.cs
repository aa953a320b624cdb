using System;
using System.Linq;
using Microsoft.AspNetCore.Identity;
using Talrenia.AspNetCore.Security.AspNetGroups.Data;

namespace Talrenia.AspNetCore.Security.AspNetGroups.Helpers;

/// <summary>
/// Creates Identity roles and gives them to groups.
/// </summary>
public class UserRoleHelper<TKey, TIdentityKey> where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
{
    private readonly IAspNetGroupsDbContext<TKey, TIdentityKey> _db;

    public UserRoleHelper(IAspNetGroupsDbContext<TKey, TIdentityKey> db)
    {
        _db = db;
    }

    /// <summary>
    /// Adds a role with its upper-invariant normalized name; saves at once when <paramref name="saveChanges"/> is true.
    /// </summary>
    public void CreateUserRole(string roleName, bool saveChanges)
    {
        _db.Roles.Add(new IdentityRole<TIdentityKey> { Name = roleName, NormalizedName = roleName.ToUpperInvariant() });
        if (saveChanges)
        {
            _db.SaveChanges();
        }
    }

    /// <summary>
    /// Links the group to every role it is not yet linked to, then saves.
    /// </summary>
    public void AssignAdministratorRoles(TKey groupId)
    {
        var unlinked = _db.Roles
            .Where(r => !_db.AspNetRolesGroupsLink.Any(l => l.GroupId.Equals(groupId) && l.RoleId.Equals(r.Id)))
            .Select(r => r.Id).ToList();
        foreach (var roleId in unlinked)
        {
            _db.AspNetRolesGroupsLink.Add(new AspNetRoleGroupLink<TKey, TIdentityKey> { RoleId = roleId, GroupId = groupId });
        }

        _db.SaveChanges();
    }
}
