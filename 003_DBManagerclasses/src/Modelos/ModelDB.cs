 
/*
 * Single-column entity holding a model number, default MODEL1 (1). ServiceModelDB reads these rows
 * sorted by that number and counts them to see whether any row exists.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DBManager.classes.Modelos
{
    public class ModelDB
    {
        public const ushort MODEL1            = 1;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public ushort ModelValue { get; set; }=MODEL1;

    }
}
