/*
 * Sends an update for one existing list to a REST service and turns the reply into a list record.
 * UpdateList checks the instance's URL, credentials, ListId and ListName in turn, and returns a
 * plain message on the first one that is missing. It then collects only the fields that are set
 * into a dictionary keyed by the service's field names and sends it as a PUT through REST.Put.
 * TransactionStatus takes REST.RESTStatus, and the parsed JSON reply becomes a new Lists object
 * held as the single entry of ReturnData. The raw reply text is returned whether or not parsing
 * succeeds.
 */
using ZenteRio.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZenteRio.Lists
{
    public partial class Lists
    {
        #region UpdateList

        /// <summary>
        /// The result is either a validation message or the raw response body, both plain strings.
        /// On a validation failure, TransactionStatus and ReturnData are left unchanged, so values
        /// from an earlier call remain.
        /// </summary>
        public string UpdateList()
        {
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            else
            {
                // With Version "v2", the path ends in /api/v2/lists. The list id is not appended
                // here but handed to REST.Put as its own argument.
                string RequestURL = URL + "/api/" + Version + "/lists";

                // Dynamic values let strings, ListGroupId and YesNoValue settings share one
                // dictionary. Each key is added at most once per call, so Add cannot hit a
                // duplicate key.
                Dictionary<string, dynamic> dataparams = new Dictionary<string, dynamic>();
                // An empty string fails this check, but a null passes it.
                if (Username == "" || Password == "")
                {
                    return "Username and Password are required.";
                }
                else
                {

                    #region Header

                    // ListId is also checked before any parameters are
                    // collected. It is required because it is passed to the PUT as the resource
                    // id.
                    if (ListId == null)
                    {
                        return "List ID required.";
                    }

                    // ListGroupId is sent only when non-null. The string fields below are sent
                    // only when non-empty, so a field set to an empty string is left out of the
                    // request rather than sent blank.
                    if (ListGroupId != null)
                    {
                        dataparams.Add("list_group_id", ListGroupId);
                    }

                    if (!string.IsNullOrEmpty(ListName))
                    {
                        dataparams.Add("name", ListName);
                    }
                    else
                    {
                        // This return comes after list_group_id may already be in the dictionary,
                        // but the dictionary is discarded, so no request is made.
                        return "List name required.";
                    }

                    if (!string.IsNullOrEmpty(ListPublicName))
                    {
                        dataparams.Add("public_name", ListPublicName);
                    }
                    #endregion

                    #region Owner

                    if (!string.IsNullOrEmpty(ListOwnerName))
                    {
                        dataparams.Add("owner_name", ListOwnerName);
                    }
                    if (!string.IsNullOrEmpty(ListOwnerEmail))
                    {
                        dataparams.Add("owner_email", ListOwnerEmail);
                    }
                    if (!string.IsNullOrEmpty(ListOwnerReplyEmail))
                    {
                        dataparams.Add("owner_reply_email", ListOwnerReplyEmail);
                    }

                    #endregion

                    #region Company

                    if (!string.IsNullOrEmpty(ListCompanyName))
                    {
                        dataparams.Add("company_name", ListCompanyName);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyAddress))
                    {
                        dataparams.Add("company_address", ListCompanyAddress);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyCity))
                    {
                        dataparams.Add("company_city", ListCompanyCity);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyState))
                    {
                        dataparams.Add("company_state", ListCompanyState);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyCountry))
                    {
                        dataparams.Add("company_country", ListCompanyCountry);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyPostalCode))
                    {
                        dataparams.Add("company_postal_code", ListCompanyPostalCode);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyTelephone))
                    {
                        dataparams.Add("company_telephone", ListCompanyTelephone);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyMobile))
                    {
                        dataparams.Add("company_mobile", ListCompanyMobile);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyFax))
                    {
                        dataparams.Add("company_fax", ListCompanyFax);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyEmail))
                    {
                        dataparams.Add("company_email", ListCompanyEmail);
                    }
                    if (!string.IsNullOrEmpty(ListCompanyURL))
                    {
                        dataparams.Add("company_url", ListCompanyURL);
                    }
                    #endregion

                    #region Settings

                    // NA means "omit"; only explicit Yes or No values are sent to the service.
                    if (ListNotifyOwnerOnEmailSubscribe != YesNoValue.NA)
                    {
                        // The key names differ from the property names: the EmailSubscribe and
                        // EmailUnsubscribe properties map to list_subscribe and list_unsubscribe.
                        dataparams.Add("notify_owner_on_list_subscribe", ListNotifyOwnerOnEmailSubscribe);
                    }
                    if (ListNotifyOwnerOnEmailUnsubscribe != YesNoValue.NA)
                    {
                        dataparams.Add("notify_owner_on_list_unsubscribe", ListNotifyOwnerOnEmailUnsubscribe);
                    }
                    if (ListAskForEmailUnsubscribeReason != YesNoValue.NA)
                    {
                        dataparams.Add("ask_for_unsubscribe_reason", ListAskForEmailUnsubscribeReason);
                    }
                    if (SendUnsubscribeConfirmation != YesNoValue.NA)
                    {
                        dataparams.Add("send_unsubscribe_confirmation", SendUnsubscribeConfirmation);
                    }
                    #endregion

                    string data = REST.Put(RequestURL, Username, Password, ListId.ToString(), dataparams, "JSON");

                    // The status is captured right after the PUT, before parsing can replace it
                    // with an exception message.
                    TransactionStatus = REST.RESTStatus;
                    try
                    {
                        // This expects a JSON object with an item member. Unparseable text or a
                        // missing item throws, either here or at the first member read, and lands
                        // in the catch block.
                        dynamic reply = JsonConvert.DeserializeObject(data);

                        Lists list = new Lists();
                        // ReturnData is replaced before any field is read. A failure in the reads
                        // below therefore leaves it as an empty list, while a failure in
                        // DeserializeObject leaves the previous list in place.
                        ReturnData = new List<Lists>();

                        list.ListId = reply.item.id;
                        list.CustomerID = reply.item.customer_id;
                        list.Hash = reply.item.hash;
                        list.ListName = reply.item.name;
                        list.ListPublicName = reply.item.public_name;
                        list.ListOwnerEmail = reply.item.owner_email;
                        // Only the new record is marked "Successful". This object's own
                        // TransactionStatus keeps the value from REST.RESTStatus.
                        list.TransactionStatus = "Successful";

                        ReturnData.Add(list);
                    }
                    catch (Exception ex)
                    {
                        // The exception message overwrites the REST status, so a failed parse
                        // shows only the parse error.
                        TransactionStatus = ex.Message;
                    }
                    // The raw reply is returned even when parsing failed, so callers should check
                    // TransactionStatus rather than rely on the returned text.
                    return data;
                }
            }
        }
        #endregion

    }
}
