using System.Collections.Generic;

namespace Melbeno.Registration.WebReg
{
  /// <summary>
  /// One module entry from the registration response.
  /// </summary>
  public class WebRegModule
  {
    public int Id { get; set; }                        //id in module table in DB of Registration
    public string Name { get; set; }                   //modulename in module table in DB of Registration
    public int LicenseLimit { get; set; }              //LicenseLimit in DB of Registration
    public string LicenseKey { get; set; }             //LicenseKey bases on LicenseLimit
    /// <summary>
    /// False only when Register fails; modules that were unregistered keep true.
    /// </summary>
    public bool IsSuccessfully { get; set; }           //Registration is successfully or not 
  }

  public class WebRegistrationInfo
  {
    public string DVRName { get; set; }                //DVR name in DB
    public string DVRIp { get; set; }                  //DVR ip address in DB
    public string SerialNumber { get; set; }           //PC DVR serial number in DB
    public List<WebRegModule> WebRegModules { get; set; }

    /// <summary>
    /// The list is created here, so a new instance never has a null list; the manager clears it and
    /// refills it.
    /// </summary>
    public WebRegistrationInfo()
    {
      WebRegModules = new List<WebRegModule>();
    }
  }
}
