/*
 * Station data access built on the generic service, finding stations by exact name and adding one
 * when none matches.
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
    public class ServiceStations     : DBservices<Stations>
    {

        public ServiceStations(BaseDatos _context)
            : base(_context)
        { }

        public virtual async Task<List<Stations>> BuscarPorNombre(string _nameStation)
        {
            return await bd.Stations.Where(c => c.Name == _nameStation).ToListAsync();
        }

        /// <summary>
        /// If several stations share the name, the first in the returned list is used. If none
        /// match, a station with only that name is added and saved, so its generated Id is set when
        /// the method returns.
        /// </summary>
        public virtual async Task<Stations> BuscarOAñadeSations(string _nameStation)
        {
            Stations _Station = null;
            List<Stations> _list =await BuscarPorNombre(_nameStation);
            if (_list == null||_list.Count==0)
              _Station = await Agregar(new Stations { Name = _nameStation });
            else
                _Station = _list[0];

            return _Station;
        }
    }
}
