/*
 * Holds an activation id fixed at construction, plus a contact email and company name.
 */
namespace Mitero.Licensing.CurvesAndTurns
{
    public class LicenseFileModel 
    {
        private int _activationId;
        
        public LicenseFileModel(int activationId)
        {
            _activationId = activationId;   
        }
        public string Email {get;set;}
        public string Company { get; set; }

   }
}
