/*
 * Presents a CoreOptoConTermometer as a named GUI unit. The constructor stores the core device,
 * builds description and network-settings views from it, creates two channel children, applies the
 * theme and subscribes to the core's change event. Icons are drawn from layered painters, and the
 * active icon adds a coloured dot for the description's colour state. Channels are saved to and
 * loaded from XML as "Channel" nodes, and disposing this unit also disposes the core device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using MeterFramework.SellaLio.Properties;
using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;

namespace MeterFramework.SellaLio
{
	/// <summary>
	/// SellaLio.dll: MeterFramework.SellaLio.GuiOptoConTermometer
	/// </summary>
	[Guid("06B00217-BA56-4441-BF76-A8A9A8670790")]
	[TypeDescriptionProvider(typeof(ExtTypeDescriptionProvider))]
	[LocalizationResource(typeof(Gui.Localization.StrResources))]
	public class GuiOptoConTermometer : GuiUnitWithName
	{
		/// <summary>
		/// Both painters are static and shared by every instance; the inactive one draws a disabled
		/// version of the same meter icon.
		/// </summary>
		private static readonly ImagePainter _ActivePainter = new ImagePainter(Resources.Meter_24px);
		private static readonly ImagePainter _InactivePainter = new ImagePainter(DisableIcon(Resources.Meter_24px, Color.Black));

		private GuiDescription				_Description;
		
		private GuiNetworkSettings			_NetworkSettings;

		/// <summary>
		/// Creates a new core device from the measurement's scheme; this unit then owns it and
		/// disposes it in Dispose.
		/// </summary>
		public GuiOptoConTermometer(GuiMeasurement measurement) : this(measurement, new CoreOptoConTermometer(measurement.CoreScheme))
		{
		}
		
		public GuiOptoConTermometer(GuiMeasurement measurement, CoreOptoConTermometer adc) : base(measurement)
		{
			if(measurement == null)
			{
				throw new ArgumentNullException("measurement");
			}

			if(adc == null)
			{
				throw new ArgumentNullException("adc");
			}

			// Must be set first, because the description and network views, CreateChannels and the
			// event subscription all reach the core through CoreDevice or CoreUnit.
			this.CoreDevice    = adc;

			_Description     = new GuiDescription(CoreDevice.Description);
			_NetworkSettings = new GuiNetworkSettings(CoreDevice.NetworkSettings);

			_ObjectType = _Description.ShortType;
			_Name = _Description.ShortType;

			this.CreateChannels();

			this.ApplyTheme(this.Measurement.Theme);

			this.CoreUnit.OnCoreUnitChanged += this.CoreUnit_OnSettingsChanged;
		}


		/// <summary>
		/// Unsubscribes before base disposal and disposes the core device only afterwards, then
		/// clears it, so CoreUnit returns null from then on.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.CoreUnit.OnCoreUnitChanged -= this.CoreUnit_OnSettingsChanged;
			}

			base.Dispose(disposing);

			if(disposing)
			{
				this.CoreDevice.Dispose();
				this.CoreDevice = null;
			}
		}

		[Localizable(true), Category("Common")] 
		public GuiDescription Description
		{
			get
			{
				return _Description;
			}
		}
		[Localizable(true), Category("Common")]
		public GuiNetworkSettings NetworkSettings
		{
			get
			{
				return _NetworkSettings;
			}
		}

		[Localizable(true), Category("Settings")]
		public GuiTimeBaseSettings TimeBaseSettings
		{
			get
			{
				// Builds a new wrapper on every read, so it always wraps whichever settings object
				// is current at that moment.
				return new GuiTimeBaseSettings(this.CoreDevice.CurrentTimeBaseSettings);
			}
		}
		
		/// <summary>
		/// Yields the meter icon first, then at most one status dot; any colour state other than
		/// green, orange or red adds no dot.
		/// </summary>
		private IEnumerable<IconLayerPainter> ActiveIconLayers
		{
			get
			{
				yield return _ActivePainter;
				var colorState = this.Description.ColorState;
				if(colorState == EnumColorState.Green)
				{
					yield return GuiUnitWithName._GreenPointPainter;
				}
				else if(colorState == EnumColorState.Orange)
				{
					yield return GuiUnitWithName._OrangePointPainter;
				}
				else if(colorState == EnumColorState.Red)
				{
					yield return GuiUnitWithName._RedPointPainter;
				}
				
				yield break;
			}
		}
		
		private IEnumerable<IconLayerPainter> InactiveIconLayers
		{
			get
			{
				yield return _InactivePainter;
				yield break;
			}
		}

		public override Image ActiveIcon
		{
			get
			{
				return IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, ActiveIconLayers);
			}
		}
		
		public override Image InactiveIcon
		{
			get
			{
				return IconLayerPainter.GetTransparentIcon(24, 24, Color.Black, InactiveIconLayers);
			}
		}

		#region Device and channels.
		[Browsable(false)]
		public CoreOptoConTermometer CoreDevice { get; private set; }
		[Browsable(false)]
		public override CoreUnit CoreUnit
		{
			get { return CoreDevice; }
		}

		public GuiOptoConTermometerChannel ChannelAt(int iIndex)
		{
			return ChildAt(iIndex) as GuiOptoConTermometerChannel;
		}

		/// <summary>
		/// The new channels are not stored here, yet ChannelAt reads them back as children 0 and 1.
		/// Their names are the channel string followed by 1 or 2, and their ids are "1" and "2".
		/// </summary>
		protected void CreateChannels()
		{
			for(int i = 0; i < 2; i++)
			{
				new GuiOptoConTermometerChannel(this, i, Resources.Str_Channel + " " + (i+1).ToString(), (i+1).ToString());
			}

			this.ChannelAt(0).Color = Color.Lime;
			this.ChannelAt(1).Color = Color.Blue;
		}
		#endregion
		
		[Browsable(false)]
		public bool CheckConnection()
		{
			return false;
		}

		#region IXmlStore Members

		public override void WriteToXml(XmlNode dest)
		{
			base.WriteToXml(dest);
			
			this.SaveChildsToXml(this.Childs, dest, "Channel");
		}

		/// <summary>
		/// Uses the fixed-count loader, which fits the two channels the constructor always creates.
		/// </summary>
		public override void ReadFromXml(XmlNode src, string version)
		{
			base.ReadFromXml(src, version);
			
			this.LoadFixCountChildsFromXml(this.Childs, src, "Channel", version);
		}
		#endregion
		
		protected override void AddDefaultCommands()
		{
			_Commands.Add(new GuiCmdDeleteGuiUnit(this));
			_Commands.Add(new GuiCmdShowSignalsOnNewGraphPanel(this));
			_Commands.Add(new GuiCmdShowPropertiesPanel(this));
		}
	}
}
