/*
 * Holds a ProjectWise reference, set by the constructor and readable or replaceable through the
 * LORRATIX property.
 */
namespace ProjectWiseBridge
{
    public class ProjectWiseBase
    {
        private ProjectWise _oLORRATIX = null;

        public ProjectWiseBase(ProjectWise oLORRATIX)
        {
            _oLORRATIX = oLORRATIX;
        }

        public ProjectWise LORRATIX
        {
            get
            {
                return _oLORRATIX;
            }
            set
            {
                _oLORRATIX = value;
            }
        }
    }
}
