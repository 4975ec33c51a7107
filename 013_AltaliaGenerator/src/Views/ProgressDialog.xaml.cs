using System;
using System.Windows;
using Altalia.Signals;

namespace Altalia.Generator.Views
{
	/// <summary>
	/// ProgressDialog.xaml의 상호 작용 논리
	/// </summary>
	public partial class ProgressDialog
	{
		int _currentStage;
		int _numOfStages = 1;

        /// <summary>
        /// Owner is the main window, so this dialog stays above it.
        /// </summary>
        public ProgressDialog()
		{
			this.InitializeComponent();
			this.Owner = Application.Current.MainWindow;
		}

		/// <summary>
		/// Sets the number of stages this dialog represents.
		/// </summary>
		public int NumOfStages
		{
			get
			{
				this.VerifyAccess();
				return _numOfStages;
			}
			set
			{
				this.VerifyAccess();
				if(_numOfStages < 1) throw new ArgumentOutOfRangeException("value");
				_numOfStages = value;
			}
		}

		public bool IsIndeterminate
		{
			get { return this.ProgressBar.IsIndeterminate; }
			set { this.ProgressBar.IsIndeterminate = value; }
		}

		public string Text
		{
			get { return this.TextBlock.Text; }
			set { this.TextBlock.Text = value; }
		}

		/// <summary>
		/// Advances the progress bar to the next stage.
		/// </summary>
		public void NextStage()
		{
			// Advances by one whole stage and closes the dialog once the last stage is reached.
			this.VerifyAccess();
			++_currentStage;
			// Example: range 100 with 4 stages gives a width of 25, so stage 2 sets the value to
			// 50 above Minimum.
			double range = this.ProgressBar.Maximum - this.ProgressBar.Minimum;
			double stageWidth = range/_numOfStages;
			this.ProgressBar.Value = stageWidth*_currentStage + this.ProgressBar.Minimum;
			if(_currentStage == _numOfStages)
			{
				this.Close();
			}
		}

		/// <summary>
		/// Adds half a stage to the progress bar.
		/// This appears to the user as though the current device is being processed but not completed.
		/// </summary>
		public void NextDevice()
		{
			this.VerifyAccess();
			// Moves half of the remaining distance to the end of the current stage. Example: width
			// 25 and value 60 gives 60 + (25 - 10)/2 = 67.5.
			double range = this.ProgressBar.Maximum - this.ProgressBar.Minimum;
			double stageWidth = range/_numOfStages;
			// Repeated calls come closer to the stage boundary without reaching it.
			this.ProgressBar.Value += (stageWidth - this.ProgressBar.Value%stageWidth)/2;
		}
	}
}
