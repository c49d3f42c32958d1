/*
 * Exercises the database services on a new file in the temp folder. A station, breaker, test plan
 * and test are chained by parent ids; the test then checks find-or-add, lookups by parent, a byte
 * buffer round trip and deletion.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DBManager.classes.Modelos;
using DBManager.classes.Services;
using Xunit;

namespace LANDABEX.Tests
{
    [Collection("BaseDatos")]
    public class DBManagerTests
    {
        [Fact]
        public async Task StationBreakerPlanTestAreStoredReadAndDeleted()
        {
            // A Guid name gives each run its own file.
            string fichero = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + BaseDatos.EXTENSION_DB);
            var bd = new BaseDatos();
            bd.OpenOrCreate(fichero);
            try
            {
                var estaciones = new ServiceStations(bd);
                var interruptores = new ServiceBreakers(bd);
                var planes = new ServiceTestPlan(bd);
                var ensayos = new ServiceTests(bd);

                var estacion = await estaciones.BuscarOAñadeSations("North");
                var interruptor = await interruptores.BuscarOAñadeBreakers("CB1", estacion);
                var plan = await planes.BuscarOAñadeTestPlan("Plan", interruptor);
                var ensayo = await ensayos.Agregar(new Test { Name = "T1", IdTestPlan = plan.Id, BufferContactStatus = new byte[] { 1, 2 } });

                Assert.Equal(estacion.Id, (await estaciones.BuscarOAñadeSations("North")).Id);
                Assert.Equal("CB1", (await interruptores.BuscarPorParentId(estacion.Id))[0].Name);
                // Find-or-add for a breaker that already has a plan returns that plan, even under
                // another name.
                Assert.Equal(plan.Id, (await planes.BuscarOAñadeTestPlan("Other", interruptor)).Id);
                Assert.Equal(new byte[] { 1, 2 }, (await ensayos.BuscarPorParentId(plan.Id))[0].BufferContactStatus);

                Assert.True(await ensayos.Eliminar(ensayo.Id));
                Assert.Empty(await ensayos.BuscarPorParentId(plan.Id));
                // Deleting an id that is gone returns false rather than throwing.
                Assert.False(await ensayos.Eliminar(ensayo.Id));
            }
            finally
            {
                bd.Close();
            }
            // Close keeps the file on disk.
            Assert.True(File.Exists(fichero));
        }
    }
}
