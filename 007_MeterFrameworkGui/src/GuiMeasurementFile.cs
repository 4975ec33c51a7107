/*
 * Progress dialogs for extracting and saving zip archives with DotNetZip. Each dialog subscribes
 * to the archive's progress event in its constructor and scales transferred bytes to a bar from 0
 * to 1000. It shows entries done out of the total and passes the dialog's cancelled flag back to
 * the archive operation.
 */
using System.Windows.Forms;
using ValreNor;
using Ionic.Zip;
using MeterFramework.Core;

namespace MeterFramework.Gui
{
    public class ZipExtractProgressDialog : ValreNor.Dialogs.ProgressDialog
    {
        /// <summary>
        /// Fixed scale of the bar, also used as TotalValue.
        /// </summary>
        private const int ProgressMaxValue = 1000;

        public ZipExtractProgressDialog(ZipFile zipFile)
        {
            Title = "Востановление данных";
            Caption = "Востановлено:";
            Message = "";
            TimeRemaining = "";
            CancelMessage = "Прервать";
            EstimatesTimeRemaining = false;
            HasMinimizeButton = false;
            TotalValue = ProgressMaxValue;
            IsModal = true;
            zipFile.ExtractProgress += ZipFile_OnExtractProgress;
        }

        private void ZipFile_OnExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // The cancelled flag is copied on each progress event, so a cancel takes effect at the
            // next event.
            e.Cancel = IsCancelled;
            // Multiplying before dividing keeps integer precision: 250 of 1000 bytes gives 250, 1
            // of 3 gives 333, and a zero total gives 0.
            if (e.TotalBytesToTransfer > 0)
                Value = (ulong)(e.BytesTransferred * ProgressMaxValue / e.TotalBytesToTransfer);
            else
                Value = 0;
            // The entry counter is updated only when the total is known.
            if (e.EntriesTotal > 0)
                Message = e.EntriesExtracted + " из " + e.EntriesTotal;
        }
    }

    public class ZipSaveProgressDialog : ValreNor.Dialogs.ProgressDialog
    {
        private const int ProgressMaxValue = 1000;

        public ZipSaveProgressDialog(ZipFile zipFile)
        {
            Title = "Архивация данных";
            Caption = "Сохранено:";
            Message = "";
            TimeRemaining = "";
            CancelMessage = "Прервать";
            EstimatesTimeRemaining = false;
            HasMinimizeButton = false;
            TotalValue = ProgressMaxValue;
            IsModal = true;
            zipFile.SaveProgress += ZipFile_OnSaveProgress;
        }

        private void ZipFile_OnSaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Same cancel and byte scaling as the extract dialog, driven by save progress.
            e.Cancel = IsCancelled;
            if (e.TotalBytesToTransfer > 0)
                Value = (ulong)(e.BytesTransferred * ProgressMaxValue / e.TotalBytesToTransfer);
            else
                Value = 0;
            if (e.EntriesTotal > 0)
                Message = e.EntriesSaved + " из " + e.EntriesTotal;
        }
    }


}
