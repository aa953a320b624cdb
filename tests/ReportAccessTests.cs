/*
 * xUnit tests that drive the report access provider through the same registration a host uses.
 * Each test gets a fresh in-memory SQLite database, and the tests check the roles and
 * Administrator-group links the provider leaves behind. Start builds the container and seeds the
 * group, and the Role and LinkedRoles helpers then read the shared _db. By default, the tests
 * expect role names of the form "View Report - {name}".
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Talrenia.AspNetCore.Security.AspNetGroups.Data;
using Talrenia.TelerikReporting.Abstractions;
using Talrenia.TelerikReporting.AspNetGroups;
using Xunit;

/// <summary>
/// Derived role with an extra column, stored in the same roles table, so the rename test can check
/// that subclass data survives.
/// </summary>
public class DescribedRole : IdentityRole<Guid>
{
    public string? Description { get; set; }
}

public class TestDb(DbContextOptions options) : AspNetGroupsDbContext<Guid, Guid>(options)
{
    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // Maps the derived role into the model; without this, adding a DescribedRole would fail
        // because the context does not know its type.
        builder.Entity<DescribedRole>();
    }
}

public class ReportAccessTests
{
    private TestDb _db = null!;

    // Registers the provider as a host does, over an in-memory database holding the "Administrator" group.
    private IReportAccessProvider Start(Action<AspNetGroupsReportAccessOptions>? configure = null)
    {
        // The in-memory database lives only while this connection stays open, so opening it here
        // and passing it in keeps the schema and data for the whole test.
        var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        var services = new ServiceCollection();
        services.AddDbContext<TestDb>(o => o.UseSqlite(connection));
        services.AddScoped<IAspNetGroupsDbContext<Guid, Guid>>(sp => sp.GetRequiredService<TestDb>());
        // A placeholder registered first, so the test can check that the registration below leaves
        // exactly one provider, of the real type.
        services.AddScoped<IReportAccessProvider>(_ => null!);
        services.AddAspNetGroupsReportAccess<Guid, Guid>(configure);
        var scope = services.BuildServiceProvider().CreateScope();
        _db = scope.ServiceProvider.GetRequiredService<TestDb>();
        _db.Database.EnsureCreated();
        _db.AspNetGroups.Add(new AspNetGroup<Guid> { Name = "Administrator" });
        _db.SaveChanges();
        return Assert.Single(scope.ServiceProvider.GetServices<IReportAccessProvider>());
    }

    /// <summary>
    /// SingleOrDefault gives null when the role is absent and throws if two roles share the name.
    /// </summary>
    private IdentityRole<Guid>? Role(string name) => _db.Roles.SingleOrDefault(r => r.Name == name);

    /// <summary>
    /// Names of roles reached through any link, sorted so assertions compare in a fixed order.
    /// </summary>
    private List<string?> LinkedRoles() =>
        _db.AspNetRolesGroupsLink.Join(_db.Roles, l => l.RoleId, r => r.Id, (l, r) => r.Name).OrderBy(n => n).ToList();

    [Fact]
    public async Task RegistrationReplacesEarlierProviderAndAppliesOptions()
    {
        var provider = Start(o => o.RolePrefix = "Report: ");
        Assert.IsType<AspNetGroupsReportAccessProvider<Guid, Guid>>(provider);
        await provider.OnReportCreatedAsync("Sales");
        Assert.NotNull(Role("Report: Sales"));
    }

    [Fact]
    public async Task CreatedReportsRolesAreLinkedToAdministratorGroupOnceEach()
    {
        var provider = Start();
        await provider.OnReportCreatedAsync("Sales");
        // The normalized name is the upper-invariant form of the full role name.
        Assert.Equal("VIEW REPORT - SALES", Role("View Report - Sales")!.NormalizedName);
        await provider.OnReportCreatedAsync("Stock");
        Assert.Equal(["View Report - Sales", "View Report - Stock"], LinkedRoles());
    }

    [Theory]
    [InlineData("")]
    [InlineData("Nobody")]
    public async Task CreatedWithoutAdministratorGroupMakesRoleOnly(string groupName)
    {
        // An empty group name and a name with no matching group must both still create the role
        // but leave no links.
        var provider = Start(o => o.AdministratorGroupName = groupName);
        await provider.OnReportCreatedAsync("Sales");
        Assert.NotNull(Role("View Report - Sales"));
        Assert.Empty(LinkedRoles());
    }

    [Fact]
    public async Task RenamedRoleFollowsNameNormalizedNameAndDescription()
    {
        var provider = Start();
        await provider.OnReportCreatedAsync("Sales");
        // Added straight to the context and not through the provider, so the Stock role starts
        // with no normalized name and no description.
        _db.Roles.Add(new DescribedRole { Name = "View Report - Stock" });
        await _db.SaveChangesAsync();

        await provider.OnReportRenamedAsync("Sales", "Revenue");
        await provider.OnReportRenamedAsync("Stock", "Goods");

        Assert.Null(Role("View Report - Sales"));
        Assert.Equal("VIEW REPORT - REVENUE", Role("View Report - Revenue")!.NormalizedName);
        // Expects the row to keep its derived type, which a freshly made base role would not have.
        var described = Assert.IsType<DescribedRole>(Role("View Report - Goods"));
        Assert.Equal("VIEW REPORT - GOODS", described.NormalizedName);
        Assert.Equal("User can access the Telerik report: Goods", described.Description);
    }

    [Fact]
    public async Task RenamedWithoutOldRoleCreatesNewRole()
    {
        var provider = Start();
        // With no Sales role to move, the rename must create and link Revenue's role as it would
        // for a new report.
        await provider.OnReportRenamedAsync("Sales", "Revenue");
        Assert.NotNull(Role("View Report - Revenue"));
        Assert.Equal(["View Report - Revenue"], LinkedRoles());
    }

    [Fact]
    public async Task DeletedReportLosesRoleAndLinksOnly()
    {
        var provider = Start();
        await provider.OnReportCreatedAsync("Sales");
        await provider.OnReportCreatedAsync("Stock");

        // Deleting an unknown report must change nothing, so both roles stay.
        await provider.OnReportDeletedAsync("Missing");
        Assert.Equal(2, _db.Roles.Count());
        await provider.OnReportDeletedAsync("Sales");

        Assert.Null(Role("View Report - Sales"));
        // Only Stock's link remains, so the delete removed Sales' link along with its role.
        Assert.Equal(Role("View Report - Stock")!.Id, Assert.Single(_db.AspNetRolesGroupsLink).RoleId);
    }
}
