/*
 * Creates, edits, deletes and reassigns resolutions through the web service. Creation has four
 * overloads: for a task via DESKTOP.TASK.ADD, optionally under a parent, or for a document via
 * DESKTOP.DOCUMENT.ADDTASK, keyed by ARSO, KEYVALUE and KIDCOPY. Each of these takes either the
 * NEEDAPPROV and NEEDCOMM flags or a participants list. Dictionaries are used where keys may be
 * added after construction, and anonymous objects for the id-only calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

using DM.Model;

namespace DM.Repository
{
    public class ResolutionRepository
    {
        /// <summary>
        /// The two flags default to false, and this form sends both every time. The participants
        /// overloads send neither.
        /// </summary>
        public static Task<string> AddResolution(string userId, string name, DateTime date, string text, int parentTaskId, bool needApprove = false, bool needComm = false)
        {
            var parameters = new Dictionary<string, object>
            {
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text },
                { "NEEDAPPROV", needApprove },
                { "NEEDCOMM", needComm }
            };

            // PARENTTASKID is included only for a positive id, so 0 or a negative value sends no
            // parent key at all.
            if (parentTaskId > 0)
                parameters.Add("PARENTTASKID", parentTaskId);

            return WebServiceHelper.Execute("DESKTOP.TASK.ADD", parameters);
        }

        public static Task<string> AddResolution(string userId, string name, DateTime date, string text, int parentTaskId, List<Participant> participants)
        {
            var parameters = new Dictionary<string, object>
            {
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text }
            };

            if (parentTaskId > 0)
                parameters.Add("PARENTTASKID", parentTaskId);

            // Count is read directly, so participants must not be null. An empty list leaves
            // PARTICIPANTS out of the request.
            if (participants.Count > 0)
                parameters.Add("PARTICIPANTS", participants);

            return WebServiceHelper.Execute("DESKTOP.TASK.ADD", parameters);
        }

        /// <summary>
        /// The document form has no parent-task parameter, and it sends the flags every time just
        /// as the task form does.
        /// </summary>
        public static Task<string> AddResolution(string arso, string keyValue, string kidCopy, string userId, string name, DateTime date, string text, bool needApprove = false, bool needComm = false)
        {
            var parameters = new Dictionary<string, object>
            {
                { "ARSO", arso },
                { "KEYVALUE", keyValue },
                { "KIDCOPY", kidCopy },
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text },
                { "NEEDAPPROV", needApprove },
                { "NEEDCOMM", needComm },
            };

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.ADDTASK", parameters);
        }

        public static Task<string> AddResolution(string arso, string keyValue, string kidCopy, string userId, string name, DateTime date, string text, List<Participant> participants)
        {
            var parameters = new Dictionary<string, object>
            {
                { "ARSO", arso },
                { "KEYVALUE", keyValue },
                { "KIDCOPY", kidCopy },
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text }
            };

            // Same rule as the task overload: the list must be non-null, and an empty list omits
            // PARTICIPANTS.
            if (participants.Count > 0)
                parameters.Add("PARTICIPANTS", participants);

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.ADDTASK", parameters);
        }

        /// <summary>
        /// Edits go to DESKTOP.UPDATETASK. This overload sends no PARTICIPANTS key, while the next
        /// one sends it only for a non-empty list.
        /// </summary>
        public static Task<string> EditResolution(int id, string userId, string name, DateTime date, string text)
        {
            var parameters = new Dictionary<string, object>
            {
                { "ID", id },
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text }
            };

            return WebServiceHelper.Execute("DESKTOP.UPDATETASK", parameters);
        }

        public static Task<string> EditResolution(int id, string userId, string name, DateTime date, string text, List<Participant> participants)
        {
            var parameters = new Dictionary<string, object>
            {
                { "ID", id },
                { "USERID", userId },
                { "NAME", name },
                { "DATE", date },
                { "TEXT", text }
            };

            // Participants must be non-null here too; an empty list sends the same keys as the
            // overload without participants.
            if (participants.Count > 0)
                parameters.Add("PARTICIPANTS", participants);

            return WebServiceHelper.Execute("DESKTOP.UPDATETASK", parameters);
        }

        public static Task<string> DeleteResolution(int id)
        {
            var parameters = new
            {
                ID = id
            };

            return WebServiceHelper.Execute("DESKTOP.DELETETASK", parameters);
        }

        public static Task<string> SetResolutionResponsible(int id)
        {
            var parameters = new
            {
                ID = id
            };

            return WebServiceHelper.Execute("DESKTOP.TASK.SETRESPONSIBLE", parameters);
        }
    }
}
