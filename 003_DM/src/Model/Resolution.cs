/*
 * Maps one resolution record from JSON: declarer and performer ids and names, dates, status,
 * flags, counters, key fields, participants and a role. Role is upper-cased on every assignment.
 * Three computed properties build on it for the UI: HasRole, a Xamarin.Forms column width and an
 * image file name. Document derives from this class, so documents share all of it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DM.Model
{
    public class Resolution
    {
        /// <summary>
        /// Backing field for Role; it holds either an upper-cased value or null.
        /// </summary>
        string _role;
        public Resolution()
        {
        }

        [JsonProperty("ID")]
        public int Id { get; set; }

        [JsonProperty("NAME")]
        public string Name { get; set; }

        [JsonProperty("DESCRIPT")]
        public string Descript { get; set; }

        [JsonProperty("HTMLDESCRIPT")]
        public string HtmlDescript { get; set; }

        [JsonProperty("DECLARERID")]
        public string DeclarerId { get; set; }

        [JsonProperty("DECLARER")]
        public string Declarer { get; set; }

        [JsonProperty("PERFORMERID")]
        public string PerformerId { get; set; }

        [JsonProperty("PERFORMER")]
        public string Performer { get; set; }

        /// <summary>
        /// DATEPLAN and DATEADD are non-nullable, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("DATEPLAN")]
        public DateTime DatePlan { get; set; }

        [JsonProperty("DATEADD")]
        public DateTime DateAdd { get; set; }

        [JsonProperty("STATUS")]
        public string Status { get; set; }

        [JsonProperty("TYPE")]
        public string SignType { get; set; }

        [JsonProperty("ISMY")]
        public bool IsMy { get; set; }

        [JsonProperty("MYCONTROL")]
        public bool MyControl { get; set; }

        [JsonProperty("ISGENERATE")]
        public bool IsGenerate { get; set; }

        [JsonProperty("NEEDAPPROV")]
        public bool NeedApprove { get; set; }

        [JsonProperty("NEEDCOMM")]
        public bool NeedComment { get; set; }

        [JsonProperty("ARSO")]
        public string Arso { get; set; }

        [JsonProperty("KEYVALUE")]
        public string KeyValue { get; set; }

        [JsonProperty("KIDCOPY")]
        public string KidCopy { get; set; }

        [JsonProperty("SOURCEGUID")]
        public string SourceGuid { get; set; }

        [JsonProperty("HASORIG")]
        public int HasOrig { get; set; }

        [JsonProperty("HASCOMM")]
        public int HasComm { get; set; }

        [JsonProperty("ISAGREE")]
        public bool IsAgree { get; set; }

        [JsonProperty("ISRESPONSIBLE")]
        public bool IsResponsible { get; set; }

        [JsonProperty("CHILDCOUNT")]
        public int ChildCount { get; set; }

        [JsonProperty("CHILDDONECOUNT")]
        public int ChildDoneCount { get; set; }

        [JsonProperty("PRIORITY")]
        public int Priority { get; set; }

        [JsonProperty("ISREAD")]
        public int IsRead { get; set; }

        [JsonProperty("USEAGREEWITHCOMMENT")]
        public bool UseAgreeWithComment { get; set; }

        /// <summary>
        /// Stays null when PARTICIPANTS is absent.
        /// </summary>
        [JsonProperty("PARTICIPANTS")]
        public List<Participant> Participants { get; set; }


        [JsonProperty("ROLE")]
        public string Role
        {
            get => _role;
            set
            {
                // Upper-casing lets the RoleImage switch match any input casing; for example,
                // coexecutor becomes COEXECUTOR.
                _role = value?.ToUpper();
            }
        }
        //Доп поля
        public bool HasRole => !String.IsNullOrEmpty(Role);
        /// <summary>
        /// With no role, a zero-width GridLength collapses the column. Otherwise the column takes
        /// one star share of the remaining space.
        /// </summary>
        public GridLength RoleWidth => !HasRole ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
        public string RoleImage
        {
            get
            {
                // Stays empty when there is no role and for any role other than the two listed.
                string res = string.Empty;
                if (HasRole)
                {
                    switch (Role)
                    {
                        // These literals equal Settings.CoExecutorRole and Settings.ObserverRole.
                        case "COEXECUTOR":
                            res = "group_add.png";
                            break;
                        case "OBSERVER":
                            res = "local_cafe.png";
                            break;
                    }
                }
                return res;
            }
        }


    }

    /// <summary>
    /// Carries a resolution Id and a checked state. It has no JSON mapping.
    /// </summary>
    public class ResolutionToggledArgs
    {
        public int Id { get; set; }
        public bool Checked { get; set; }
    }
}
