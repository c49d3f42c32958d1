/*
 * Entity for a station row, with location and comment fields and a Breakers list for the
 * one-to-many link to Breakers rows. Initialize names the station from its Id and stamps the time.
 * Because Id stays 0 until the row is saved, Id 3 gives 'Station 3' only after a save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DBManager.classes.Services;

namespace DBManager.classes.Modelos
{
    
    public class Stations  
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public void Initialize()
        {
            Name = string.Format("Station {0}", Id);
            Date = DateTime.Now;
        }
        public string Name { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public string Division { get; set; } = string.Empty;
        public string Area { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string PostalCode { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public string GPScoordenades { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public bool CommentToReport { get; set; }
        public List<Breakers> Breakers { get; set; }
  
    }
}
