/*
 * Keeps a single HelpInfo created at construction and returns that same object from every
 * GetHelpInfo call, so all callers of one HelpService share one help state.
 */
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;

namespace TelneVia.UFM02Dashboard.Services
{
    /// <summary>
    /// Class representing the HelpService.
    /// Implements the HelpService interface IHelpService.
    /// </summary>
    public class HelpService : IHelpService
    {
        #region Properties

        protected HelpInfo HelpInfo { get; private set; }

        #endregion Properties

        #region Constructor

        public HelpService()
        {
            HelpInfo = new HelpInfo();
        }

        #endregion Constructor

        #region IHelpService
        
        public HelpInfo GetHelpInfo()
        {
            // Returns the stored reference, so a change one caller makes to it is seen by every
            // other holder.
            return HelpInfo;
        }

        #endregion IHelpService
    }
}
