/*
 * Maps the integration settings entity into an Entity Framework Core model, using its Id property
 * as the key.
 */
using RalteVex.Prestashop.Entities;
using Microsoft.EntityFrameworkCore;

namespace RalteVex.Prestashop.Setup;

public static class DbModelBuilder
{
    public static void Register(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PrestashopIntegrationSettings>().HasKey(x => x.Id);
    }
}
