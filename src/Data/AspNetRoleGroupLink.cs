using System;

namespace Talrenia.AspNetCore.Security.AspNetGroups.Data;

/// <summary>
/// Gives the group <see cref="GroupId"/> the Identity role <see cref="RoleId"/>; the pair is the key.
/// </summary>
public class AspNetRoleGroupLink<TKey, TIdentityKey> where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
{
    public TIdentityKey RoleId { get; set; } = default!;

    public TKey GroupId { get; set; } = default!;
}
