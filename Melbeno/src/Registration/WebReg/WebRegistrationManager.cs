/*
 * Registers licensed modules for a DVR serial number from a registration response fetched online.
 * WebRegister downloads the XML and hands it to ParseWebRegModules, which fills the caller's
 * WebRegistrationInfo. For each module, it either unregisters the module or registers its license
 * key through a shared register object. The outcome is one WebRegistrationResult: a connection
 * error for an empty response, a mapped code from a response element on failure, or a format error
 * when expected nodes or attributes are missing.
 */
using System;
using System.Linq;
using System.Xml;
using Melbeno.PInvoke;

namespace Melbeno.Registration.WebReg
{
  public class WebRegistrationManager
  {
    private string REGISTER_UNREGISTER_PARM = @"REGISTER_UNREGISTER_KEY_PLACEHOLDER";
    private readonly MelbenoRegister _register = null;
    private readonly WebRegistrationImplement _webImplement = null;

    public WebRegistrationManager()
    {
      _register = new MelbenoRegister();
      _webImplement = new WebRegistrationImplement();
    }

    public WebRegistrationResult WebRegister(string serialNumber, ref WebRegistrationInfo webRegModules)
    {
      string xmlStr = _webImplement.FetchHtmlXmlOnline(serialNumber);
      return ParseWebRegModules(serialNumber, xmlStr, ref webRegModules);
    }

    private WebRegistrationResult ParseWebRegModules(string serialNumber, string xml, ref WebRegistrationInfo webRegmodulesInfo)
    {
      WebRegistrationResult result = WebRegistrationResult.NonExistent;
      // An empty or whitespace-only download is treated as a network connection failure.
      if (xml.Trim().Length == 0)
      {
        result = WebRegistrationResult.NetConnectionErr;
      }
      else
      {
        try
        {
          XmlDocument xmlDocument = new XmlDocument();
          // With no resolver, loading fetches no external DTDs or entities that the text
          // references.
          xmlDocument.XmlResolver = null;
          xmlDocument.Load(new System.IO.StringReader(xml));

          try
          {
           XmlNode dvrinfoNode = xmlDocument.SelectSingleNode(@"dvrinfo");
           if(dvrinfoNode != null)
           {
             XmlNode dvrNode = dvrinfoNode.SelectSingleNode(@"dvr");
             if (dvrNode != null && dvrNode.Attributes != null)
             {
               webRegmodulesInfo.DVRName = dvrNode.Attributes["dvrname"].Value;
               webRegmodulesInfo.DVRIp = dvrNode.Attributes["ip"].Value;
               webRegmodulesInfo.SerialNumber = dvrNode.Attributes["serialnumber"].Value;
               // Name, IP and serial are written and old modules cleared before the serial check,
               // so they are updated even when the result is SerialNumberNotCompatible.
               webRegmodulesInfo.WebRegModules.Clear();

               XmlNodeList moduleNodeList = dvrNode.SelectNodes(@"moduleID");
               if(webRegmodulesInfo.SerialNumber.Equals(serialNumber))
               {
                 // The query is deferred, so a missing attribute or a non-numeric id or limit
                 // throws inside the loop below. By then, earlier modules were already registered
                 // and added, and the catch turns the error into ResponseFormatErr.
                 var moduleList = from XmlNode moduleNode in moduleNodeList
                                  let webModule = new WebRegModule
                                  {
                                    Name = moduleNode.Attributes["modulename"].Value,
                                    Id = Convert.ToInt32(moduleNode.Attributes["id"].Value),
                                    LicenseLimit = Convert.ToInt32(moduleNode.Attributes["licenselimit"].Value),
                                    LicenseKey = moduleNode.Attributes["key"].Value,
                                    IsSuccessfully = true
                                  }
                                  select webModule;

                 foreach (WebRegModule module in moduleList)
                 {
                   // A limit of zero or below unregisters the module instead of registering it.
                   if (module.LicenseLimit <= 0) //modules should be unregisterred
                   {
                     melbeno.UnregisterModule(module.Id, serialNumber, REGISTER_UNREGISTER_PARM);
                   }
                   else
                   {
                     // The shared register is re-initialized with each module's id and serial
                     // before its key is registered.
                     _register.InitializeRegister(module.Id, serialNumber);
                     if (!_register.Register(module.LicenseKey))
                     {
                       module.IsSuccessfully = false;
                     }
                   }

                   // Every parsed module is listed, including unregistered ones and ones whose
                   // registration failed.
                   webRegmodulesInfo.WebRegModules.Add(module);
                 }
               }
               else //the serial number entered by uses does not match that get from XML
               {
                 result = WebRegistrationResult.SerialNumberNotCompatible;
               }
             }

             // Once a dvrinfo node exists, the result is Successfully unless the serial
             // mismatched, even when no dvr node was present.
             result = result == WebRegistrationResult.SerialNumberNotCompatible ? result : WebRegistrationResult.Successfully;
           }
           else //Failed to register
           {
             XmlNode responseNode = xmlDocument.SelectSingleNode("response");
             if(responseNode != null)
             {
               // A response node without child content throws here and becomes ResponseFormatErr.
               string failedReponse = responseNode.FirstChild.Value;
               result = ParseFailedResponse(failedReponse);
             }

             // A result still at the enum's zero value becomes APIErr.
             result = result == 0 ? WebRegistrationResult.APIErr : result;
           }
          }
          catch
          {
            result = WebRegistrationResult.ResponseFormatErr;
          }
        }
        catch
        {
        }
      }
      // If the text could not be parsed as XML, the outer catch leaves the result at NonExistent.
      return result;
    }

    private WebRegistrationResult ParseFailedResponse(string response)
    {
      // Unrecognized codes, like ERR, map to APIErr.
      WebRegistrationResult result = WebRegistrationResult.APIErr;
      switch (response)
      {
        case "EMPTYVALID":
          result = WebRegistrationResult.EmptyValid;
          break;
        case "EMPTYINVALID":
          result = WebRegistrationResult.EmptyInvalid;
          break;
        case "NONEXISTENT":
          result = WebRegistrationResult.NonExistent;
          break;
        case "ERR":
          result = WebRegistrationResult.APIErr;
          break;
        default:
          break;
      }
      return result;
    }
  }
}
