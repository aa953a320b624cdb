using System;

namespace Talrenia.AspNetCore.Security.AspNetGroups.Data;

/// <summary>
/// A group of users that is given roles through <see cref="AspNetRoleGroupLink{TKey,TIdentityKey}"/>.
/// </summary>
public class AspNetGroup<TKey> where TKey : IEquatable<TKey>
{
    public TKey Id { get; set; } = default!;

    public string Name { get; set; } = "";
}
