// Stands in for IProgressWorker of the PearlCommsComponent panel link library, which is not available
// here: what a long panel job reports to the dialog that runs it (the tools' ProgressDialog windows).
namespace PearlCommsComponent
{
    public interface IProgressWorker
    {
        /// <summary>
        /// The job has ended.
        /// </summary>
        void OnFinished();

        /// <summary>
        /// True once the user has stopped the job.
        /// </summary>
        bool IsInterrupted();

        /// <summary>
        /// The text the dialog was given for the job, such as a folder.
        /// </summary>
        string GetDialogInfo();

        void OnUpdateStatusMessage(string message);

        void RecordStepXofY(string label, int stepNo, int totalSteps);

        void UpdateIndeterminateStep(string description);
    }
}
