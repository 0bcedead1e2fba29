using Microsoft.EntityFrameworkCore;
using RalteVex.Prestashop.Setup;

namespace Example;

/// <summary>
/// The host's own database, holding the module's settings entity.
/// </summary>
public class ExampleDbContext : DbContext
{
    public ExampleDbContext(DbContextOptions<ExampleDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        DbModelBuilder.Register(modelBuilder);
    }
}
