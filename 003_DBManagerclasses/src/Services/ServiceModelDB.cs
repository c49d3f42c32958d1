/*
 * Data access for the ModelDB table: the full list sorted by ModelValue, and a check whether the
 * table holds any row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore;

using DBManager.classes.Modelos;

namespace DBManager.classes.Services
{
    public class ServiceModelDB  : DBservices<ModelDB>
    {
        public ServiceModelDB(BaseDatos _context): 
            base(_context)
        { }

        public override async Task<List<ModelDB>> ObtenerTabla()
        {
            return await bd.Set<ModelDB>().OrderBy(c=>c.ModelValue).ToListAsync();
        }

        /// <summary>
        /// True once at least one row exists. Each read runs a synchronous count query.
        /// </summary>
        public bool TableExists
        {
            get
            {
                return bd.Set<ModelDB>().Count()>0;
            }
        }

        public bool Table()
        {
             
          return true;
            
        }

    }
}
