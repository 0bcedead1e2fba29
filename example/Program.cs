// The platform's part, no more: creates the module's real classes in an ASP.NET Core host and maps
// its controllers.
using Example;
using Microsoft.AspNetCore.Authentication;
using Microsoft.EntityFrameworkCore;
using RalteVex.Authentication;
using RalteVex.Interfaces.Repository;
using RalteVex.Prestashop.Services;
using RalteVex.Prestashop.Setup;

var builder = WebApplication.CreateBuilder(args);

// Registered under the base DbContext type, because DbContextRepository asks for DbContext, not
// ExampleDbContext.
builder.Services.AddDbContext<DbContext, ExampleDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("Example")));
// Both interfaces map to the same open generic class; each resolves its own repository instance,
// but within a request both share the scoped DbContext.
builder.Services.AddScoped(typeof(IReadOnlyRepository<>), typeof(DbContextRepository<>));
builder.Services.AddScoped(typeof(IWriteOnlyRepository<>), typeof(DbContextRepository<>));

new PrestashopIntegrationSetup().Register(builder.Services,
    builder.Configuration.GetSection("Prestashop").Get<PrestashopApiOptions>());

builder.Services.AddControllers().AddApplicationPart(typeof(PrestashopIntegrationSetup).Assembly);
builder.Services.AddAuthentication(HeaderAuthenticationHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, HeaderAuthenticationHandler>(HeaderAuthenticationHandler.SchemeName, null);
builder.Services.AddAuthorization();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema from the current model when the database is missing; it
    // leaves an existing database unchanged.
    scope.ServiceProvider.GetRequiredService<DbContext>().Database.EnsureCreated();
}

// Authentication must run before authorization, so that the authorization checks see the user
// taken from the request headers.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program;
