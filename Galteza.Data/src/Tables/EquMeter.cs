/*
 * Holds one meter reading for a piece of equipment; the generated Date and Value properties raise
 * change notifications when they are set.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class EquMeter : WahooRecord
    {
        [PrimaryKey, AutoGen] public int MeterId { get; set; }
        public int EquId { get; set; }
        public byte MeterType { get; set; }

        [ObservableProperty] DateTime date;
        [ObservableProperty] decimal value;

        public byte SourceType { get; set; }
    }
}
