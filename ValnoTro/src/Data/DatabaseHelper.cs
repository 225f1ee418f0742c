/*
 * Builds a T context through its parameterless constructor and applies pending EF Core migrations
 * before returning it.
 */
using Microsoft.EntityFrameworkCore;
using System;

namespace ValnoTro.Data
{
    public class DatabaseHelper<T> where T : ValnoTroContext
    {
        public ValnoTroContext CreateContext()
        {
            var context = (ValnoTroContext)Activator.CreateInstance(typeof(T));
            context.Database.Migrate();
            return context;
        }
    }
}
