using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Step that shows the home screen through a context resolved anew on every call. The payload
    /// names an order to select there; the calls without payload select none.
    /// </summary>
    public class HomeWorkflowStep : IWorkflowStep<HomePayload>
    {
        private readonly Func<IHomeWorkflowStepContext> _context;

        public HomeWorkflowStep(Func<IHomeWorkflowStepContext> context)
        {
            _context = context;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return _context().CanShowHomeScreen;
        }

        public bool CanPerform(HomePayload input)
        {
            return CanPerform();
        }

        public void Perform()
        {
            _context().ShowHomeScreen();
        }

        public void Perform(HomePayload input)
        {
            _context().ShowHomeScreen(input?.OrderGuid);
        }

        public void OnTerminated()
        {
        }
    }
}
