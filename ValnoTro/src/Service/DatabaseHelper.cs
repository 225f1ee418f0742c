/*
 * Creates database contexts of type T through T's parameterless constructor, one new instance per
 * call. CrateContext applies pending Entity Framework migrations before handing the context out,
 * and DeleteDatabase drops the database through a context it disposes itself.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using ValnoTro.Data;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Extensions;
using static ValnoTro.Models.Models;
using ValnoTro.Service;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValnoTro.Service
{
    public class DatabaseHelper<T> where T : ValnoTroContext
    {
        protected ValnoTroContext CrateContext()
        {
            var Context = (ValnoTroContext)Activator.CreateInstance(typeof(T));
            try
            {
                Context.Database.Migrate();
            }
            catch (Exception e)
            {
                // A failed migration is only written to the console, and the context is still
                // returned. The caller owns it and must dispose it.
                Console.WriteLine(e.Message);
            }
            return Context;
        }
        public void DeleteDatabase()
        {
            using var Context = (ValnoTroContext)Activator.CreateInstance(typeof(T));
            Context.Database.EnsureDeleted();
        }
    }
}
