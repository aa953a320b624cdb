/*
 * Wires a service container as a reporting host would, with the groups context on a SQLite file.
 * It turns one command-line verb into one provider call, then prints every role with the groups
 * linked to it. The database and its Administrator group are made only on the first run, so roles
 * from earlier runs stay and build up.
 */
#:project ../src/Talrenia.TelerikReporting.AspNetGroups.csproj
#:package Microsoft.EntityFrameworkCore.Sqlite@10.0.15
#:property PublishAot=false
// Plays the reporting host: reports one report event to the provider over reports.db in the current folder.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Talrenia.AspNetCore.Security.AspNetGroups.Data;
using Talrenia.TelerikReporting.Abstractions;
using Talrenia.TelerikReporting.AspNetGroups;

var services = new ServiceCollection();
services.AddDbContext<AspNetGroupsDbContext<Guid, Guid>>(o => o.UseSqlite("Data Source=reports.db"));
// Resolves to the same scoped context instance as db below, so anything asking for the interface
// in this scope shares one change tracker with it.
services.AddScoped<IAspNetGroupsDbContext<Guid, Guid>>(sp => sp.GetRequiredService<AspNetGroupsDbContext<Guid, Guid>>());
services.AddAspNetGroupsReportAccess<Guid, Guid>();

using var scope = services.BuildServiceProvider().CreateScope();
var db = scope.ServiceProvider.GetRequiredService<AspNetGroupsDbContext<Guid, Guid>>();
// EnsureCreated is true only when it has just made the database, so the group is seeded once and
// never duplicated.
if (db.Database.EnsureCreated())
{
    db.AspNetGroups.Add(new AspNetGroup<Guid> { Name = "Administrator" });
    db.SaveChanges();
}

var provider = scope.ServiceProvider.GetRequiredService<IReportAccessProvider>();
// A wrong argument count or an unknown verb falls to default, which returns before the listing;
// for example, rename with one name prints the usage.
switch (args)
{
    case ["create", var name]: await provider.OnReportCreatedAsync(name); break;
    case ["rename", var oldName, var newName]: await provider.OnReportRenamedAsync(oldName, newName); break;
    case ["delete", var name]: await provider.OnReportDeletedAsync(name); break;
    default: Console.WriteLine("usage: create NAME | rename OLD NEW | delete NAME"); return;
}

foreach (var role in db.Roles.OrderBy(r => r.Name).ToList())
{
    // An inner join from the links to the groups gives this role's group names, so a role with no
    // links prints with an empty list.
    var groups = db.AspNetRolesGroupsLink.Where(l => l.RoleId == role.Id)
        .Join(db.AspNetGroups, l => l.GroupId, g => g.Id, (l, g) => g.Name).ToList();
    Console.WriteLine($"{role.Name}: {string.Join(", ", groups)}");
}
