/*
 * Generic create, read, update and delete layer over one DbSet of a BaseDatos context; every
 * entity service derives from it. Each write saves at once through SaveChangesAsync. The methods
 * are virtual, so subclasses can change ordering or lookup.
 */
using DBManager.classes.Modelos;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DBManager.classes.Services
{
    public class DBservices<T> : IServicioBaseDatos<T>
        where T:class
    {
        protected readonly BaseDatos bd;

        public DBservices(BaseDatos _context)
        {
            bd = _context;
        }
        #region Metodos Virtuales
        public virtual async Task<List<T>> ObtenerTabla()
        {
            return await bd.Set<T>().ToListAsync();
        }

        public virtual async Task<T> BuscarPorId(int id)
        {
            return await bd.Set<T>().FindAsync(id);
        }

        public virtual async Task<T> Agregar(T dato)
        {
            await bd.Set<T>().AddAsync(dato);
            await bd.SaveChangesAsync();

            return dato;
        }

        /// <summary>
        /// Update marks the whole entity as modified, so every column is written. An entity whose
        /// generated Id is still 0 is inserted instead.
        /// </summary>
        public virtual async Task<T> Actualizar(T dato)
        {
            bd.Set<T>().Update(dato);
            await bd.SaveChangesAsync();

            return dato;
        }

        /// <summary>
        /// Any exception is caught and reported as false rather than thrown, including the one
        /// raised when no row has that id and null reaches Remove.
        /// </summary>
        public virtual async Task<bool> Eliminar(int id)
        {
            try
            {
                var dato = await BuscarPorId(id);

                bd.Set<T>().Remove(dato);
                await bd.SaveChangesAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

    }

}
