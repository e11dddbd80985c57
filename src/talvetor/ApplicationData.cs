/*
 * Routes work to the supported equipment systems and holds application-wide constants. "macroscop"
 * is the only recognized system key; the four async methods forward to the LibMacroscop instance
 * for that key and do nothing for any other key. init must run first: it stores the Starter,
 * creates LibMacroscop and wires its three events to Starter's handlers. Until init has run,
 * oLibMacroscop is null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace talvetor
{
    public class ApplicationData
    {
        public Starter oStarter;
        public LibMacroscop oLibMacroscop;

        public const string sApplicationFullName = "TalveTor-Security SOT-ASM-PP";
        /// <summary>
        /// The quotes are part of the string, so the name, which contains spaces, reaches schtasks
        /// as a single argument.
        /// </summary>
        public const string sTaskName = "\"TalveTor SOT-ASM-PP\"";
        public const string sEquipmentSystemType = "video";

        public const string sUpdateFile = "TalveTor-SecSOT-ASM-PP_Setup.msi";
        public const string sUpdateFolder = "TalveTor-SecSOT-ASM-PP_update";

        public const string sCertificateRegistrationNumber = "2022616705";

        /// <summary>
        /// The keys are the identifiers that the dispatch methods compare against and that other
        /// code iterates over.
        /// </summary>
        public static Dictionary<string, string> hEquipmentSystem = new Dictionary<string, string>(){
            {"macroscop", "Macroscop"}
        };

        public void init(Starter oStarter)
        {
            this.oStarter = oStarter;

            oLibMacroscop = new LibMacroscop();
            // Each LibMacroscop event is bound to the matching Starter method, so work start,
            // error collection and request sending are handled by the Starter passed to init.
            oLibMacroscop.eProcessingWorkStart += new LibMacroscop.handlerProcessingWorkStart(oStarter.processingWorkStart);
            oLibMacroscop.eCollectError += new LibMacroscop.handlerCollectError(oStarter.collectError);
            oLibMacroscop.eSendRequest += new LibMacroscop.handlerSendRequest(oStarter.sendRequest);
        }
        public async Task onSendRequestTimerTick(string sEquipmentSystem)
        {
            if (sEquipmentSystem == "macroscop")
            {
                await oLibMacroscop.onSendRequestTimerTick();
            }
        }
        public async Task onApplicationTimerTick(string sEquipmentSystem)
        {
            if (sEquipmentSystem == "macroscop")
            {
                await oLibMacroscop.onApplicationTimerTick();
            }
        }
        public async Task timerWork(string sEquipmentSystem)
        {
            if (sEquipmentSystem == "macroscop")
            {
                await oLibMacroscop.timerWork();
            }
        }
        public async Task startWork(string sEquipmentSystem)
        {
            if (sEquipmentSystem == "macroscop")
            {
                // The send timer is set before startWork is awaited, so the value is already in
                // place while the work starts.
                oStarter.setSendRequestTimerData(900);
                await oLibMacroscop.startWork();
            }
        }
        /// <summary>
        /// Both of these hooks are empty, so answers and send errors passed here have no effect for
        /// any system.
        /// </summary>
        public void finishSendRequestAnswerProcessing(string sEquipmentSystem, string sDataType, string sAnswer)
        {
        }
        public void processingSendRequestError(string sEquipmentSystem, string sDataType, string sAction, string sError)
        {
        }
    }
}
