/*
 * Edits the digital filter of one channel, offering either no filter or a Chebyshev low-pass
 * filter of order 5, 7, 9 or 11. The properties read and write the channel's DigitalFilter
 * directly, so every change takes effect at once and there is no cancel. Each change is followed
 * by a channel stop and restart. The constructor already restarts the channel once through
 * ViewUpdate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    /// <summary>
    ///     Логика взаимодействия для DigitalFilters.xaml
    /// </summary>
    public partial class DigitalFilters : Window
    {
        private readonly Channel _channel;
        
        public List<DigitalFilterEnum> Filters { get; } = new List<DigitalFilterEnum>()
         {
             new DigitalFilterEnum(DigitalFilterType.NoneSpecialFilter),
             new DigitalFilterEnum(DigitalFilterType.LpfChebyshev),
         };
        public List<uint> Orders { get; } = new List<uint>() { 5, 7, 9, 11 };

        public DigitalFilterType SelectedFilter
        {
            get { return _channel.DigitalFilter.TypeFilter; }
            set { _channel.DigitalFilter.TypeFilter = value; }
        }

        public uint SelectedOrder 
        {
            get { return _channel.DigitalFilter.OrderFilter; }
            set { _channel.DigitalFilter.OrderFilter = value; }
        }

        /// <summary>
        /// A checked box maps to LpfChebyshev and an unchecked one to NoneSpecialFilter.
        /// </summary>
        public bool OnFilter
        {
            get { return SelectedFilter != DigitalFilterType.NoneSpecialFilter; }
            set { SelectedFilter = value ? DigitalFilterType.LpfChebyshev : DigitalFilterType.NoneSpecialFilter; }
        }

        public DigitalFilters(Channel ch)
        {
            _channel = ch;
            this.InitializeComponent();
            ViewUpdate();
            typeFilterOnCB.IsChecked = SelectedFilter != DigitalFilterType.NoneSpecialFilter;
            typeFilterOnCB.Click += FilterType_OnSelected;

            Orders.ForEach(x => { orderFilterCB.Items.Add(x); });
            // Find returns 0 when the channel's order is not in Orders, and 0 matches no item. The
            // handlers are attached after the initial values are set, so setting those values does
            // not restart the channel again.
            orderFilterCB.SelectedItem = Orders.Find(x => x.Equals(_channel.DigitalFilter.OrderFilter));
            orderFilterCB.SelectionChanged += OrderFilterCB_OnSelected;
        }

        private void FilterType_OnSelected(object sender, RoutedEventArgs e)
        {
            if(typeFilterOnCB.IsChecked is not null)
                OnFilter = (bool)typeFilterOnCB.IsChecked;
            ViewUpdate();
        }

        private void OrderFilterCB_OnSelected(object sender, RoutedEventArgs e)
        {
            // The items are boxed uint values, so the cast unboxes the chosen order.
            SelectedOrder =(uint) orderFilterCB.SelectedValue;
            StopStartCh();
        }

        private void ViewUpdate()
        {
            orderFilterGroup.IsEnabled = OnFilter;
            StopStartCh();
        }

        private void StopStartCh()
        {
            _channel.Stop();
            _channel.Start(true);
        }
    }
}
