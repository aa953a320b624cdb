/*
 * Registers the provider and its options. The configure callback runs once, at registration time,
 * on a new options object, and that object is registered as a singleton. The provider itself is
 * registered as scoped, so each scope gets its own instance over its own database context.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Talrenia.TelerikReporting.Abstractions;

namespace Talrenia.TelerikReporting.AspNetGroups;

/// <summary>
/// Service collection extensions for the AspNetGroups Telerik report access provider.
/// </summary>
public static class AspNetGroupsReportAccessServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="AspNetGroupsReportAccessProvider{TKey,TIdentityKey}"/> replacing any
    /// previously registered <see cref="IReportAccessProvider"/>.
    /// </summary>
    public static IServiceCollection AddAspNetGroupsReportAccess<TKey,TIdentityKey>(this IServiceCollection services, Action<AspNetGroupsReportAccessOptions>? configure = null) where TKey : IEquatable<TKey> where TIdentityKey : IEquatable<TIdentityKey>
    {
        ArgumentNullException.ThrowIfNull(services);
        var options = new AspNetGroupsReportAccessOptions();
        configure?.Invoke(options);
        services.AddSingleton(options);
        // Replace removes the first existing IReportAccessProvider registration before adding this
        // one, so resolving the interface yields this provider.
        services.Replace(ServiceDescriptor.Scoped<IReportAccessProvider, AspNetGroupsReportAccessProvider<TKey, TIdentityKey>>());
        return services;
    }
}
