/*
 * Test plan data access keyed by the breaker Id stored in IdBreaker, following ServiceBreakers one
 * level down. It lists a breaker's plans and finds or adds a plan, returns the full table ordered
 * by breaker, and removes all plans of a breaker in one save.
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
    public class ServiceTestPlan 
        : DBservices<TestPlan>
    {



        public ServiceTestPlan(BaseDatos _context)
            : base(_context)
        { }




        public virtual async Task<List<TestPlan>> BuscarPorParentId(int id_parent)
        {
            return await bd.TestPlans.Where(c => c.IdBreaker == id_parent).ToListAsync();

        }
        /// <summary>
        /// Returns the breaker's first existing plan regardless of its name. The _nameBreakers
        /// argument becomes the plan's Name only when a new plan is added.
        /// </summary>
        public virtual async Task<TestPlan> BuscarOAñadeTestPlan(string _nameBreakers, Breakers interruptor)
        {
            TestPlan _TestPlan = null;
            List<TestPlan> _list = await BuscarPorParentId(interruptor.Id);
            if (_list == null || _list.Count == 0)
            {
                _TestPlan = await Agregar(new TestPlan
                {
                    Name = _nameBreakers,
                    IdBreaker = interruptor.Id
                });
            }
            else
                _TestPlan = _list[0];

            return _TestPlan;
        }
        public override async Task<List<TestPlan>> ObtenerTabla()
        {
            return await bd.Set<TestPlan>().OrderBy(c => c.IdBreaker).ToListAsync();
        }
        protected IQueryable<TestPlan> QueryByParentID(int id_parent)
        {
            return bd.TestPlans.Where(c => c.IdBreaker == id_parent);
        }
        /// <summary>
        /// The query loads the matching rows before EF marks them deleted. Only TestPlan rows are
        /// removed, and the method returns true even when nothing matched.
        /// </summary>
        public async Task<bool> RemoveByParentID(int parentId)
        {
            IQueryable<TestPlan> ListRemove = QueryByParentID(parentId);

            bd.TestPlans.RemoveRange(ListRemove);

            await bd.SaveChangesAsync();

            return true;
        }

    }
}
