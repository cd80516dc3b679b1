/*
 * Shows one alarm's details by copying its date, type, source, description and frame into a plain
 * view model at construction; the view model raises no change notifications, so the panel keeps
 * those values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Rallano.IDS.Models;

namespace Rallano.IDS.Controls.Shared
{
    public partial class AlarmInfoControl : UserControl
    {
        public AlarmInfoControl(IdsAlarm alm)
        {
            InitializeComponent();
            DataContext = new AlarmInfoViewModel
            {
                Date = alm.Date, Description = alm.Description, Source = alm.Source, Type = alm.Type,
                Frame = alm.Frame
            };
        }
    }

    public class AlarmInfoViewModel
    {
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public string Source { get; set; }
        public string Description { get; set; }
        public byte[] Frame { get; set; }
    }
}
