using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DBManager.classes.Modelos
{
    /// <summary>
    /// TestPlan groups the tests of one breaker; tests point to it by IdTestPlan.
    /// </summary>
    public class TestPlan
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;

        public int IdBreaker { get; set; }
    }
}
