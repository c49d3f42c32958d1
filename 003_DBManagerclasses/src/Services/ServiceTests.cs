/*
 * Test data access keyed by IdTestPlan. It lists the tests of a plan, returns the full table
 * ordered by plan Id, and deletes all tests of a plan in one SaveChangesAsync call.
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
    public class ServiceTests      : DBservices<Test>
    {



        public ServiceTests(BaseDatos _context)
            : base(_context)
        { }


        public virtual async Task<List<Test>> BuscarPorParentId(int id_parent)
        {
            return await bd.Tests.Where(c => c.IdTestPlan == id_parent).ToListAsync();
        }
        public override async Task<List<Test>> ObtenerTabla()
        {
            return await bd.Set<Test>().OrderBy(c => c.IdTestPlan).ToListAsync();
        }
        protected IQueryable<Test> QueryByParentID(int id_parent)
        {
            return bd.Tests.Where(c => c.IdTestPlan == id_parent);
        }
        /// <summary>
        /// Only Test rows are removed; the plan row stays. The method returns true even when no
        /// test matched.
        /// </summary>
        public async Task<bool> RemoveByParentID(int parentId)
        {
            IQueryable<Test> ListRemove = QueryByParentID(parentId);

            bd.Tests.RemoveRange(ListRemove);

            await bd.SaveChangesAsync();

            return true;
        }

    }




}
