/*
 * Every call returns a Task: the table as a list, one row found by int id, a T back from add and
 * update, and a bool from delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DBManager.classes.Services
{
    /// <summary>
    /// CRUD operations every table service offers.
    /// </summary>
    public interface IServicioBaseDatos<T>
        where T : class
    {
        Task<List<T>> ObtenerTabla();
        Task<T> BuscarPorId(int id);
        Task<T> Agregar(T dato);
        Task<T> Actualizar(T dato);
        Task<bool> Eliminar(int id);
    }
}
