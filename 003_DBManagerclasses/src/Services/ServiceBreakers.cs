/*
 * Breaker data access built on the generic service and keyed by the station Id stored in
 * IdStation. It lists a station's breakers and finds or creates one breaker for a station. It also
 * returns the whole table ordered by station, and deletes all breakers of a station with one save.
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
    public class ServiceBreakers       : DBservices<Breakers>
    {
        public ServiceBreakers(BaseDatos _context)
            : base(_context)
        { }


        public virtual async Task<List<Breakers>> BuscarPorParentId(int id_parent)
        {
            return await bd.Breakers.Where(c => c.IdStation == id_parent).ToListAsync();
        }

        /// <summary>
        /// Returns the station's first breaker whatever its name. _nameBreakers is used only when
        /// the station has no breakers and a new row is added and saved.
        /// </summary>
        public virtual async Task<Breakers> BuscarOAñadeBreakers(string _nameBreakers, Stations estacion)
        {
            Breakers _Breaker = null;
            List<Breakers> _listBreakers = await BuscarPorParentId(estacion.Id);
            if (_listBreakers == null || _listBreakers.Count == 0)
            {
                _Breaker = await Agregar(new Breakers
                {
                    Name = _nameBreakers,
                    IdStation = estacion.Id,
                });
            }
            else
                _Breaker = _listBreakers[0];

            return _Breaker;
        }

        public override async Task<List<Breakers>> ObtenerTabla()
        {
            return await bd.Set<Breakers>().OrderBy(c => c.IdStation).ToListAsync();
        }
        protected IQueryable<Breakers> QueryByParentID(int id_parent)
        {
            return bd.Breakers.Where(c => c.IdStation == id_parent);
        }
        /// <summary>
        /// RemoveRange runs the query, so EF loads the matching rows before it marks them deleted.
        /// The method returns true even when no breaker matched.
        /// </summary>
        public async Task<bool> RemoveByParentID(int parentId)
        {
            IQueryable<Breakers> ListRemove = QueryByParentID(parentId);

            bd.Breakers.RemoveRange(ListRemove);

            await bd.SaveChangesAsync();

            return true;
        }

    }
}
