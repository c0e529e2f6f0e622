/*
 * Makes a backup of a Slack workspace and hands it to the base backup engine as one zip file. It
 * first gets an OAuth access token. A token saved in the config props is reused if an auth test
 * passes; otherwise a browser sign-in runs through a temporary local HTTP listener. It then
 * downloads the team name, users, public channels, private channels and direct-message
 * conversations into a timestamped export directory as indented JSON, writing messages as one file
 * per day. Each Slack API call takes a callback, so every wrapper runs on a pool thread, waits on
 * an AutoResetEvent until the callback sets it or criticalWaitTime passes, and then rethrows any
 * exception the callback stored. A missing_scope error becomes a MissingScopeException, which
 * MakeBackupAsync handles by clearing the saved token and starting over; the users list saved by
 * the user download is what later names the direct-message folders.
 */
namespace TalraRex
{
    using TalraRex.Config;
    using SlackAPI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Utils;

    /// <summary>
    /// Backup engine whose MakeBackupAsync override does the whole Slack export, zip and cleanup,
    /// and returns the zip as a create command for the base class to sync.
    /// </summary>
    public class SlackBackupEngine : Container.Services.BackupEngine.BackupEngine
    {
        /// <summary>
        /// Sent in the authorize URI built by GetAuthInfoAsync and, together with clientSecret, in
        /// the code-for-token exchange in ReauthAsync.
        /// </summary>
        private string clientId =
            "YOUR_SLACK_CLIENT_ID";

        /// <summary>
        /// Used only in the code-for-token exchange in ReauthAsync, next to clientId, the redirect
        /// URL and the code.
        /// </summary>
        private string clientSecret =
            "YOUR_SLACK_CLIENT_SECRET";

        /// <summary>
        /// Written at the root of the export directory by DownloadUsersAsync.
        /// </summary>
        private string usersJsonFile = "users.json";

        /// <summary>
        /// File name shared by two lists: the public channel list at the export root and the
        /// private channel list inside privateChannelsDirectory.
        /// </summary>
        private string channelsJsonFile = "channels.json";

        /// <summary>
        /// Subdirectory of the export directory that holds conversations.json and one folder per
        /// direct-message conversation.
        /// </summary>
        private string conversationsDirectory = "_conversations";

        /// <summary>
        /// Subdirectory of the export directory that holds the private channel list and one folder
        /// per private channel; public channel folders sit directly in the export root instead.
        /// </summary>
        private string privateChannelsDirectory = "_privatechannels";

        /// <summary>
        /// Written inside conversationsDirectory by DownloadDirectMessagesAsync with the raw list
        /// of direct-message conversations.
        /// </summary>
        private string conversationsJsonFile = "conversations.json";

        /// <summary>
        /// Compared with the error field of each not-ok Slack response; a match throws
        /// MissingScopeException, which sends MakeBackupAsync through a new sign-in instead of
        /// failing the backup.
        /// </summary>
        private string missingScopeError = "missing_scope";

        /// <summary>
        /// Filled by DownloadUsersAsync and read by DownloadConversationsAsync to name folders, so
        /// users must be downloaded first; if the user list comes back with null members this stays
        /// empty and folders fall back to raw user ids.
        /// </summary>
        private List<User> users = new List<User>();

        /// <summary>
        /// Upper limit on how long each wait for a Slack API callback, or for the sign-in in the
        /// browser, lasts.
        /// </summary>
        private TimeSpan criticalWaitTime = TimeSpan.FromSeconds(120);

        /// <summary>
        /// Passes everything to the base engine; the configProps it keeps must be a
        /// TalraRexConfigProps, because the token code casts it to that type.
        /// </summary>
        public SlackBackupEngine(
            Container.BackupExceptionDetector customExceptionDetector,
            Container.Services.Config.IConfigProps config,
            string tempDirectory)
            : base(customExceptionDetector, config, tempDirectory)
        {
        }

        /// <summary>
        /// Runs the downloads in a fixed order with one client built from the token and returns the
        /// export directory path. Users come first so that conversation folders can be named, and
        /// each channel list is fetched before its messages because the message download loops over
        /// that list. Any exception, including MissingScopeException, propagates to
        /// MakeBackupAsync.
        /// </summary>
        private async Task<string> DoAsync(string accessToken)
        {
            var client = new SlackClient(accessToken);
            // The team name from the auth test becomes the prefix of the export directory name; if
            // that call times out the name is empty.
            var teamName = await this.GetTeamNameAsync(client);
            Logger.Trace("BackupController.DoAsync: teamName: {0}", teamName);

            // The export directory is created under the local destination that the base engine
            // exposes.
            string backupDirectory =
                this.ReferenceLocalBackupDestination.FullPath;

            string exportDirectory =
                this.PrepareExportDirectory(
                    backupDirectory,
                    teamName);

            // Must run before DownloadDirectMessagesAsync and DownloadConversationsAsync, because
            // it fills the users field they use.
            await this.DownloadUsersAsync(client, exportDirectory);

            var channels =
                await this.DownloadChannelsAsync(client, exportDirectory);

            Logger.Trace("BackupController.DoAsync: got {0} channels", channels.Count);

            // false puts each public channel's folder directly in the export root and makes
            // DownloadAllMessages use channel history.
            await this.DownloadMessagesAsync(
                client,
                channels,
                false,
                exportDirectory);

            var privateChannels = 
                await this.DownloadPrivateChannelsAsync(client, exportDirectory);

            // true puts the folders under privateChannelsDirectory and makes DownloadAllMessages
            // use group history.
            await this.DownloadMessagesAsync(
                client,
                privateChannels,
                true,
                exportDirectory);

            var conversations =
                await this.DownloadDirectMessagesAsync(client, exportDirectory);

            // Writes one folder per conversation returned above; an empty list, for example after
            // a timeout, writes nothing.
            await this.DownloadConversationsAsync(
                client,
                conversations,
                exportDirectory);

            return exportDirectory;
        }

        /// <summary>
        /// Returns a list with one create command for the zip. A missing_scope failure during the
        /// downloads clears the saved token and calls this method again, so each such failure costs
        /// one more browser sign-in before a result comes back.
        /// </summary>
        protected override async Task<List<Container.Services.BackupEngine.LocalDataSyncCommand>> MakeBackupAsync()
        {
            Logger.Trace("BackupController.MakeBackupAsync: begin");

            var result =
                new List<Container.Services.BackupEngine.LocalDataSyncCommand>();

            // Token acquisition sits outside the try, so only failures raised by the downloads in
            // DoAsync lead to the reauthorisation retry.
            var accessToken =
                await this.GetAccessTokenAsync();

            var exportDirectory = string.Empty;
            bool reauth = false;
            try
            {
                exportDirectory =
                    await this.DoAsync(
                        accessToken);
            }
            catch (MissingScopeException)
            {
                Logger.Error("BackupController.MakeBackupAsync: missing scope exception");
                reauth = true;
            }

            if (reauth)
            {
                // clear access token from settings file to force reauthorisation
                TalraRexConfigProps specificConfig = (TalraRexConfigProps)this.configProps;
                // With the token empty, GetAccessTokenAsync on the next call skips the auth test
                // and goes straight to the browser sign-in in ReauthAsync.
                specificConfig.AccessToken = string.Empty;
                // recurs
                return await this.MakeBackupAsync();
            }

            Logger.Trace("BackupController.MakeBackupAsync: zipping {0}", exportDirectory);
            // The zip sits beside the export directory and shares its name, so a directory ending
            // in teamName_timestamp becomes teamName_timestamp.zip.
            string zipFileName = exportDirectory + ".zip";
            // Removes a zip left from an earlier run with the same name, so the archive holds only
            // this export.
            if (File.Exists(zipFileName))
            {
                Logger.Trace("BackupController.MakeBackupAsync: zip file already exists, delete it.");
                File.Delete(zipFileName);
            }

            // Zipping and measuring the file run on a pool thread, and the command is added there;
            // the await makes sure the list holds it before it is returned.
            await Task.Run(() =>
            {
                Archiver.CreateZipFromDirectory(
                    exportDirectory,
                    zipFileName);

                Logger.Trace("BackupController.MakeBackupAsync: zipped");

                // Used only for the log line: the zip length in bytes turned into a readable size
                // string.
                string zipFileSize =
                    SizeUtils.SizeSuffix(
                        new FileInfo(
                            zipFileName).Length);

                Logger.Trace("BackupController.MakeBackupAsync: zip file size is {0}", zipFileSize);

                result.Add(
                    new Container.Services.BackupEngine.LocalDataSyncCommand(
                        zipFileName,
                        Container.Services.BackupEngine.DataSyncFileOperation.Create));
            });

            Logger.Trace("BackupController.MakeBackupAsync: delete {0} directory", exportDirectory);
            // The export directory is no longer needed once zipped; a failed delete is only
            // logged, so the backup still succeeds.
            await this.DeleteDirectoryNoThrowAsync(exportDirectory);

            return result;
        }

        /// <summary>
        /// Writes each direct-message conversation to its own folder under conversationsDirectory,
        /// one JSON file per calendar day of message time. Conversations are handled one after
        /// another on a single pool thread, each one paged fully by DownloadAllDMs before its files
        /// are written.
        /// </summary>
        private async Task DownloadConversationsAsync(
            SlackClient client,
            List<DirectMessageConversation> conversations,
            string exportDirectory)
        {
            Logger.Trace("BackupController.DownloadConversationsAsync: begin");

            DateTime startTimestamp =
                DateTime.Now;

            await Task.Run(() =>
            {
                foreach (DirectMessageConversation conversation in conversations)
                {
                    string conversationName = string.Empty;

                    // Finds the partner of the conversation in the user list saved by
                    // DownloadUsersAsync; the list is empty if that download returned no members.
                    User user = this.users.FirstOrDefault(u => u.id == conversation.user);
                    if (user != null)
                    {
                        // The folder name is the user name, a space and the user id; a user named
                        // jdoe with id U01 gets the folder "jdoe U01". Adding the id keeps names
                        // apart when two users share one.
                        conversationName =
                            user.name +
                            " " +
                            user.id;
                    }
                    else
                    {
                        // Without a matching user, the raw user id from the conversation is the
                        // folder name.
                        conversationName = conversation.user;
                    }

                    var conversationDirectoryPath =
                        Path.Combine(
                            exportDirectory,
                            this.conversationsDirectory,
                            conversationName);

                    Logger.Trace("BackupController.DownloadConversationsAsync: conversationDirectoryPath: {0}", conversationDirectoryPath);
                    // CreateDirectory also makes the conversationsDirectory parent if it is
                    // missing, and does nothing if the folder already exists.
                    Directory.CreateDirectory(conversationDirectoryPath);

                    var conversationMessages =
                        this.DownloadAllDMs(
                            client,
                            conversation);

                    // Slack history pages list messages newest first, and the pager continues
                    // towards older ones, so reversing gives oldest first; day files then keep
                    // messages in time order.
                    conversationMessages.Reverse();

                    var messagesPerDays =
                           new Dictionary<string, List<Message>>();

                    foreach (var message in conversationMessages)
                    {
                        var messageTimestamp = message.ts;

                        // The day key comes from the message time with month and day padded to two
                        // digits, so month 3 and day 7 of year Y give Y-03-07.json.
                        var fileName =
                            string.Format(
                                "{0}-{1}-{2}.json",
                                messageTimestamp.Year,
                                messageTimestamp.Month.ToString("D2"),
                                messageTimestamp.Day.ToString("D2"));

                        // Messages join their day's list in the order they come, which after the
                        // Reverse is time order within the day.
                        if (!messagesPerDays.ContainsKey(fileName))
                            messagesPerDays.Add(fileName, new List<Message>());
                        messagesPerDays[fileName].Add(message);
                    }
                    Logger.Trace("BackupController.DownloadConversationsAsync: days: {0}", messagesPerDays.Keys.Count);
                    foreach (var fileName in messagesPerDays.Keys)
                    {
                        var channelFileFullPath =
                            Path.Combine(
                                conversationDirectoryPath,
                                fileName);

                        // false overwrites an existing file rather than appending to it.
                        using (StreamWriter sw = new StreamWriter(
                            channelFileFullPath,
                            false))
                        {
                            string json =
                                this.ConvertToJson(
                                    messagesPerDays[fileName]);

                            sw.Write(json);
                        }
                    }
                }
            });

            // The hh format shows only the hours part of the elapsed time, so whole days do not
            // appear in the log.
            Logger.Trace("BackupController.DownloadConversationsAsync end; total execution time: " + (DateTime.Now - startTimestamp).ToString("hh\\:mm\\:ss"));
        }

        /// <summary>
        /// Pages through a conversation's full history synchronously on the caller's thread. Each
        /// round sends one history request with Latest as the upper bound and blocks until the
        /// shared callback has added the page and updated HasMoreMessages and Latest; it stops when
        /// has_more is false or a wait times out.
        /// </summary>
        private List<Message> DownloadAllDMs(
            SlackClient client,
            DirectMessageConversation conversation)
        {
            Logger.Trace("BackupController.DownloadAllDMs begin");

            Logger.Trace(string.Format("BackupController.DownloadAllDMs: conversation id: {0} user: {1}", conversation.id, conversation.user));

            // One parameters object lives for the whole loop, so Messages accumulates every page
            // and Latest carries over from one request to the next.
            MessageHistoryCallbackParams parameters =
                new MessageHistoryCallbackParams();

            parameters.Messages = new List<Message>();
            parameters.HasMoreMessages = false;
            // A null Latest asks for the newest page first.
            parameters.Latest = null;

            do
            {
                // A fresh event and a cleared exception each round mean a set or an error from an
                // earlier page cannot end the wait for this one.
                parameters.Evnt = new AutoResetEvent(false);
                parameters.Exception = null;

                Logger.Trace("BackupController.DownloadAllDMs: doing conversation history request");
                // MessageHistoryCallback wraps the same parameters object that this loop reads
                // after the wait.
                client.GetDirectMessageHistory(
                    this.MessageHistoryCallback(parameters),
                    conversation,
                    latest: parameters.Latest);

                Logger.Trace("BackupController.DownloadAllDMs: waiting for response");
                // On timeout the loop stops and the messages gathered so far are returned instead
                // of throwing, so a slow conversation is saved only in part.
                if (!parameters.Evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadAllDMs: don't get callback from Slack API, stop downloading messages.");
                    break;
                }

                if (parameters.Exception != null)
                {
                    Logger.Trace("BackupController.DownloadAllDMs: exception");
                    // Rethrows on this thread what the callback caught on the client's thread;
                    // MissingScopeException reaches MakeBackupAsync this way.
                    throw parameters.Exception;
                }

                Logger.Trace("BackupController.DownloadAllDMs: no errors");

            } while (parameters.HasMoreMessages);

            Logger.Trace("BackupController.DownloadAllMessages end; total messages: {0}", parameters.Messages.Count);

            return parameters.Messages;
        }

        /// <summary>
        /// Builds the callback shared by channel, group and direct-message history. On success it
        /// appends the page to Messages, copies has_more, and sets Latest to the time of the page's
        /// last message, the oldest one, so the next request continues before it. It never throws:
        /// any error is stored in Exception and the event is always set, so the waiting loop wakes
        /// and rethrows.
        /// </summary>
        private Action<MessageHistory> MessageHistoryCallback(MessageHistoryCallbackParams parameters)
        {
            return (channelMessageHistory) =>
            {
                try
                {
                    if (channelMessageHistory.ok)
                    {
                        Logger.Trace("BackupController.MessageHistoryCallback: extracted messages count: {0}", channelMessageHistory.messages.Length);

                        // Stays null for an empty page, in which case Latest keeps its old value.
                        DateTime? latestMessageTimeStamp = null;

                        parameters.Messages.AddRange(
                            channelMessageHistory.messages);

                        Logger.Trace("BackupController.MessageHistoryCallback: total messages: {0}", parameters.Messages.Count);

                        if (channelMessageHistory.messages.Length > 0)
                        {
                            // The last entry of a newest-first page is its oldest message, which
                            // becomes the upper bound for the next page.
                            latestMessageTimeStamp =
                                channelMessageHistory.messages.Last().ts;
                        }

                        parameters.HasMoreMessages =
                            channelMessageHistory.has_more;

                        Logger.Trace("BackupController.MessageHistoryCallback: hasMoreMessages: {0}", parameters.HasMoreMessages);

                        // Latest only matters when another request will follow; when has_more is
                        // false it is left alone.
                        if (parameters.HasMoreMessages)
                        {
                            if (latestMessageTimeStamp.HasValue)
                            {
                                Logger.Trace("BackupController.MessageHistoryCallback: latest: {0}", latestMessageTimeStamp);
                                parameters.Latest = latestMessageTimeStamp;
                            }
                            else
                            {
                                Logger.Error("BackupController.MessageHistoryCallback: latestMessageTimeStamp is null");
                            }
                        }
                    }
                    else
                    {
                        Logger.Error("BackupController.MessageHistoryCallback: response is not ok", ObjectDumper.WriteToString(channelMessageHistory));
                        // missing_scope is turned into its own exception type so that
                        // MakeBackupAsync can tell it apart from other failures and start a new
                        // sign-in.
                        if (channelMessageHistory.error == this.missingScopeError)
                        {
                            throw new MissingScopeException();
                        }

                        // Any other not-ok response stops the paging loop with an
                        // InvalidOperationException once it is rethrown.
                        throw new InvalidOperationException("BackupController.MessageHistoryCallback: can't get message history");
                    }
                }
                catch (Exception e)
                {
                    // Throwing here would happen on the client's callback thread, where the
                    // waiting loop cannot see it, so the exception is stored for the loop to
                    // rethrow.
                    parameters.Exception = e;
                }
                finally
                {
                    // Set in finally so that the waiting thread wakes whether the page succeeded
                    // or failed, instead of waiting for the full timeout.
                    parameters.Evnt.Set();
                }
            };
        }

        /// <summary>
        /// Fetches the list of direct-message conversations, writes it to
        /// conversationsDirectory/conversationsJsonFile, and returns it for
        /// DownloadConversationsAsync. The callback fills the result and writes the file; the pool
        /// thread waits, rethrows any stored exception, and the list is returned once the task
        /// completes.
        /// </summary>
        private async Task<List<DirectMessageConversation>> DownloadDirectMessagesAsync(
            SlackClient client,
            string exportDirectory)
        {
            // Starts empty, so a timed-out request returns an empty list and no conversation
            // folders are written.
            List<DirectMessageConversation> result = new List<DirectMessageConversation>();

            Logger.Trace("BackupController.DownloadDirectMessagesAsync begin");

            await Task.Run(() =>
            {
                AutoResetEvent evnt =
                    new AutoResetEvent(false);

                Exception exception = null;

                client.GetDirectMessageList(
                    (directMessageConversationListResponse) =>
                    {
                        try
                        {
                            if (directMessageConversationListResponse.ok)
                            {
                                var directMessageConversations =
                                    directMessageConversationListResponse.ims;

                                // Assigned inside the callback; it is read only after the wait
                                // below, which follows the event being set at the end of the
                                // callback.
                                result =
                                    directMessageConversations.ToList();

                                int directMessageConversationsCount =
                                    directMessageConversations != null
                                        ? directMessageConversations.Length
                                        : 0;

                                Logger.Trace(
                                    string.Format(
                                        "BackupController.DownloadDirectMessagesAsync: got {0} conversations",
                                        directMessageConversationsCount));

                                string json =
                                    this.ConvertToJson(
                                        directMessageConversations.ToList());

                                var conversationsFileFullPath =
                                    Path.Combine(
                                        exportDirectory,
                                        conversationsDirectory,
                                        conversationsJsonFile);

                                // conversationsDirectory may not exist yet, since no conversation
                                // folder is created before this file is written.
                                Directory.CreateDirectory(
                                    Path.GetDirectoryName(
                                        conversationsFileFullPath));

                                using (StreamWriter sw = new StreamWriter(
                                    conversationsFileFullPath))
                                {
                                    sw.Write(json);
                                }

                                string conversationsFileFullSize =
                                    SizeUtils.SizeSuffix(
                                        new FileInfo(
                                            conversationsFileFullPath).Length);

                                Logger.Trace("BackupController.DownloadDirectMessagesAsync: file size is {0}", conversationsFileFullSize);
                            }
                            else
                            {
                                Logger.Error("BackupController.DownloadDirectMessagesAsync: response is not ok", ObjectDumper.WriteToString(directMessageConversationListResponse));
                                if (directMessageConversationListResponse.error == this.missingScopeError)
                                {
                                    throw new MissingScopeException();
                                }

                                throw new InvalidOperationException("BackupController.DownloadDirectMessagesAsync: can't get directMessageConversationList");
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            evnt.Set();
                        }
                    });

                // A timeout is only logged: the method then returns the empty list and the backup
                // goes on without direct messages.
                if (!evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadDirectMessagesAsync: don't get callback from Slack API.");
                }

                if (exception != null)
                {
                    throw exception;
                }
            });

            Logger.Trace("BackupController.DownloadDirectMessagesAsync end");

            return result;
        }

        /// <summary>
        /// Fetches the private channel list (groups in the Slack client), writes it to
        /// privateChannelsDirectory/channelsJsonFile, and returns it for DownloadMessagesAsync with
        /// isPrivateChannel true. The callback, wait and rethrow follow the same pattern as the
        /// other list downloads.
        /// </summary>
        private async Task<List<Channel>> DownloadPrivateChannelsAsync(
            SlackClient client,
            string exportDirectory)
        {
            Logger.Trace("BackupController.DownloadPrivateChannelsAsync begin");

            var result = await Task.Run<List<Channel>>(() =>
            {
                List<Channel> channels =
                    new List<Channel>();

                AutoResetEvent evnt =
                    new AutoResetEvent(false);

                Exception exception = null;

                client.GetGroupsList(
                    (groupListResponse) =>
                    {
                        try
                        {
                            if (groupListResponse.ok)
                            {
                                // Replaces the empty starting list only on success; the
                                // pool-thread code returns it after the wait.
                                channels =
                                    groupListResponse.groups.ToList();

                                string json =
                                    this.ConvertToJson(
                                        groupListResponse.groups);

                                var channelsFileFullPath =
                                    Path.Combine(
                                        exportDirectory,
                                        privateChannelsDirectory,
                                        channelsJsonFile);

                                // Creates privateChannelsDirectory, which does not exist before
                                // the first private-channel file is written.
                                Directory.CreateDirectory(
                                    Path.GetDirectoryName(
                                        channelsFileFullPath));

                                using (StreamWriter sw = new StreamWriter(
                                    channelsFileFullPath))
                                {
                                    sw.Write(json);
                                }

                                string channelsFileFullSize =
                                    SizeUtils.SizeSuffix(
                                        new FileInfo(
                                            channelsFileFullPath).Length);

                                Logger.Trace("BackupController.DownloadPrivateChannelsAsync: file size is {0}", channelsFileFullSize);
                            }
                            else
                            {
                                Logger.Error("BackupController.DownloadPrivateChannelsAsync: response is not ok", ObjectDumper.WriteToString(groupListResponse));
                                if (groupListResponse.error == this.missingScopeError)
                                {
                                    throw new MissingScopeException();
                                }

                                throw new InvalidOperationException("BackupController.DownloadPrivateChannelsAsync: can't get channels");
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            evnt.Set();
                        }
                    },
                    false);

                // As with the other lists, a timeout only logs and the empty starting list is
                // returned.
                if (!evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadPrivateChannelsAsync: don't get callback from Slack API.");
                }

                if (exception != null)
                {
                    throw exception;
                }

                return channels;
            });

            Logger.Trace("BackupController.DownloadPrivateChannelsAsync end");

            return result;
        }

        /// <summary>
        /// Deletes the directory and all of its contents on a pool thread. Any exception is logged
        /// as a warning and swallowed, so cleanup never fails the backup.
        /// </summary>
        private async Task DeleteDirectoryNoThrowAsync(string directory)
        {
            await Task.Run(() =>
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception e)
                {
                    Logger.Warn("BackupController.DeleteNoThrow: can't delete directory: {0}", directory);
                    Logger.Warn("BackupController.DeleteNoThrow: {0}", e.ToString());
                }
            });
        }

        /// <summary>
        /// Same paging loop as DownloadAllDMs, but for a channel: each round picks channel history
        /// or group history by isPrivateChannel, both driven by the same MessageHistoryCallback and
        /// parameters object. It returns the accumulated messages, newest first, and returns early
        /// with what it has if a wait times out.
        /// </summary>
        private List<Message> DownloadAllMessages(
            SlackClient client,
            Channel channel,
            bool isPrivateChannel)
        {
            Logger.Trace("BackupController.DownloadAllMessages begin");
            Logger.Trace("BackupController.DownloadAllMessages: channel name: {0}", channel.name);

            MessageHistoryCallbackParams parameters =
                new MessageHistoryCallbackParams();

            parameters.Messages = new List<Message>();
            parameters.HasMoreMessages = false;
            parameters.Latest = null;

            do
            {
                parameters.Evnt = new AutoResetEvent(false);
                parameters.Exception = null;

                Logger.Trace("BackupController.DownloadAllMessages: doing channel history request");
                // A new callback each round, but all of them point at the same parameters object,
                // so pages keep adding to one list.
                var callback = this.MessageHistoryCallback(parameters);
                if (!isPrivateChannel)
                {
                    client.GetChannelHistory(
                           callback,
                           channel,
                           latest: parameters.Latest);
                }
                else
                {
                    client.GetGroupHistory(
                        callback,
                        channel,
                        latest: parameters.Latest);
                }


                Logger.Trace("BackupController.DownloadAllMessages: waiting for response");
                // Timeout ends paging for this channel only; DownloadMessagesAsync still writes
                // what was gathered and moves on to the next channel.
                if (!parameters.Evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadAllMessages: don't get callback from Slack API, stop downloading messages.");
                    break;
                }

                if (parameters.Exception != null)
                {
                    Logger.Trace("BackupController.DownloadAllMessages: exception");
                    // A stored error stops the whole channel loop in DownloadMessagesAsync, not
                    // only this channel.
                    throw parameters.Exception;
                }

                Logger.Trace("BackupController.DownloadAllMessages: no errors");

            }while (parameters.HasMoreMessages);

            Logger.Trace("BackupController.DownloadAllMessages end; total messages: {0}", parameters.Messages.Count);

            return parameters.Messages;
        }

        /// <summary>
        /// Writes every channel's messages into its own folder as one JSON file per day, the same
        /// layout as conversations. Channels run one after another on a single pool thread;
        /// isPrivateChannel picks both the parent directory and the history call used by
        /// DownloadAllMessages.
        /// </summary>
        private async Task DownloadMessagesAsync(
            SlackClient client,
            List<Channel> channels,
            bool isPrivateChannel,
            string exportDirectory)
        {
            Logger.Trace("BackupController.DownloadMessagesAsync: begin");

            DateTime startTimestamp =
                DateTime.Now;

            await Task.Run(() =>
            {
                foreach (var channel in channels)
                {
                    string channelDirectoryPath = string.Empty;
                    if (isPrivateChannel)
                    {
                        // Private channels go under privateChannelsDirectory, kept apart from
                        // public channels of the same name.
                        channelDirectoryPath =
                            Path.Combine(
                                exportDirectory,
                                this.privateChannelsDirectory,
                                channel.name);
                    }
                    else
                    {
                        // Public channel folders sit directly in the export root, next to
                        // users.json and channels.json, and take the channel name unchanged.
                        channelDirectoryPath =
                            Path.Combine(
                                exportDirectory,
                                channel.name);
                    }

                    Logger.Trace("BackupController.DownloadMessagesAsync: channelDirectoryPath: {0}", channelDirectoryPath);
                    Directory.CreateDirectory(channelDirectoryPath);

                    var channelMessages = this.DownloadAllMessages(
                        client,
                        channel,
                        isPrivateChannel);

                    // Reversed from newest first to oldest first so that each day file lists
                    // messages in time order.
                    channelMessages.Reverse();

                    var messagesPerDays =
                            new Dictionary<string, List<Message>>();

                    foreach (var message in channelMessages)
                    {
                        var messageTimestamp = message.ts;

                        // Same day key as for conversations: year, then month and day padded to
                        // two digits, with a .json extension.
                        var fileName =
                            string.Format(
                                "{0}-{1}-{2}.json",
                                messageTimestamp.Year,
                                messageTimestamp.Month.ToString("D2"),
                                messageTimestamp.Day.ToString("D2"));

                        if (!messagesPerDays.ContainsKey(fileName))
                            messagesPerDays.Add(fileName, new List<Message>());
                        messagesPerDays[fileName].Add(message);
                    }

                    Logger.Trace("BackupController.DownloadMessagesAsync: days: {0}", messagesPerDays.Keys.Count);
                    foreach (var fileName in messagesPerDays.Keys)
                    {
                        var channelFileFullPath =
                            Path.Combine(
                                channelDirectoryPath,
                                fileName);

                        // false overwrites any file already there with the same day name.
                        using (StreamWriter sw = new StreamWriter(
                            channelFileFullPath,
                            false))
                        {
                            string json =
                                this.ConvertToJson(
                                    messagesPerDays[fileName]);

                            sw.Write(json);
                        }
                    }
                }
            });

            Logger.Trace("BackupController.DownloadMessagesAsync end; total execution time: " + (DateTime.Now - startTimestamp).ToString("hh\\:mm\\:ss"));
        }

        /// <summary>
        /// Fetches the public channel list, writes it to channelsJsonFile at the export root, and
        /// returns it for the public message download. The callback sets the list and writes the
        /// file; the pool thread waits, rethrows any stored error and returns the list.
        /// </summary>
        private async Task<List<Channel>> DownloadChannelsAsync(
            SlackClient client,
            string exportDirectory)
        {
            var result = await Task.Run<List<Channel>>(() =>
            {
                List<Channel> channels =
                    new List<Channel>();

                AutoResetEvent evnt =
                    new AutoResetEvent(false);

                Exception exception = null;

                client.GetChannelList(
                    (channelListResponse) =>
                    {
                        try
                        {
                            if (channelListResponse.ok)
                            {
                                // Replaces the empty starting list only when the response is ok.
                                channels =
                                    channelListResponse.channels.ToList();

                                string json =
                                    this.ConvertToJson(
                                        channelListResponse.channels);

                                // The export root already exists from PrepareExportDirectory, so
                                // no directory needs creating here.
                                var channelsFileFullPath =
                                    Path.Combine(
                                        exportDirectory,
                                        this.channelsJsonFile);

                                using (StreamWriter sw = new StreamWriter(
                                    channelsFileFullPath))
                                {
                                    sw.Write(json);
                                }

                                string channelsFileFullSize =
                                    SizeUtils.SizeSuffix(
                                        new FileInfo(
                                            channelsFileFullPath).Length);

                                Logger.Trace("BackupController.DownloadChannelsAsync: file size is {0}", channelsFileFullSize);
                            }
                            else
                            {
                                Logger.Error("BackupController.DownloadChannelsAsync: response is not ok", ObjectDumper.WriteToString(channelListResponse));
                                if (channelListResponse.error == this.missingScopeError)
                                {
                                    throw new MissingScopeException();
                                }

                                throw new InvalidOperationException("BackupController.DownloadChannelsAsync: can't get channels");
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            evnt.Set();
                        }
                    },
                    false);

                // A timeout is only logged; the empty starting list is returned and no public
                // channel folders are written.
                if (!evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadChannelsAsync: don't get callback from Slack API.");
                }

                if (exception != null)
                {
                    throw exception;
                }

                return channels;
            });

            return result;
        }

        /// <summary>
        /// Fetches the user list, keeps it in the users field for naming conversation folders, and
        /// writes it to usersJsonFile at the export root. Errors are stored by the callback and
        /// rethrown on the pool thread after the wait, so they reach DoAsync.
        /// </summary>
        private async Task DownloadUsersAsync(
            SlackClient client,
            string exportDirectory)
        {
            Logger.Trace("BackupController.DownloadUsersAsync: begin");

            await Task.Run(() =>
            {
                AutoResetEvent evnt =
                    new AutoResetEvent(false);

                Exception exception = null;

                client.GetUserList(
                    (userListResponse) =>
                    {
                        try
                        {
                            if (userListResponse.ok)
                            {
                                // users is replaced only when members is present; otherwise it
                                // keeps the value it had, which is empty on a fresh engine.
                                if (userListResponse.members != null)
                                {
                                    Logger.Trace("BackupController.DownloadUsersAsync: downloaded {0} users", userListResponse.members.Length);
                                    this.users =
                                        userListResponse
                                            .members
                                            .ToList();
                                }
                                else
                                {
                                    Logger.Trace("BackupController.DownloadUsersAsync: downloaded 0 users");
                                }


                                // The members array is serialized even when it is null.
                                string json =
                                    this.ConvertToJson(
                                        userListResponse.members);

                                var usersFileFullPath =
                                    Path.Combine(
                                        exportDirectory,
                                        this.usersJsonFile);

                                using (StreamWriter sw = new StreamWriter(
                                    usersFileFullPath))
                                {
                                    sw.Write(json);
                                }

                                string usersFileFullSize =
                                    SizeUtils.SizeSuffix(
                                        new FileInfo(
                                            usersFileFullPath).Length);

                                Logger.Trace("BackupController.DownloadUsersAsync: file size is {0}", usersFileFullSize);
                            }
                            else
                            {
                                Logger.Error("BackupController.DownloadUsers: response is not ok: {0}", ObjectDumper.WriteToString(userListResponse));
                                if (userListResponse.error == this.missingScopeError)
                                {
                                    throw new MissingScopeException();
                                }

                                throw new InvalidOperationException("DownloadUsersAsync.DownloadUsers: can't get users");
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            evnt.Set();
                        }
                    });

                // As with the other lists, a timeout is only logged; users stays as it was and the
                // backup continues.
                if (!evnt.WaitOne(
                    this.criticalWaitTime))
                {
                    Logger.Error("BackupController.DownloadUsers: don't get callback from Slack API.");
                }

                if (exception != null)
                {
                    throw exception;
                }
            });

            Logger.Trace("BackupController.DownloadUsersAsync: end");
        }

        /// <summary>
        /// Builds and creates a fresh export directory under the backup destination, named after
        /// the team and the current local time. The format is year, full month name, day and time
        /// to the second, so a team named dev gives dev_ followed by that timestamp; the month name
        /// follows the current culture.
        /// </summary>
        private string PrepareExportDirectory(
            string backupDestination,
            string teamName)
        {
            DateTime timestamp =
                DateTime.Now;

            string exportDirectoryName =
                string.Format(
                    "{0}_{1}",
                    teamName,
                    DateTime.Now.ToString("yyyy_MMMM_dd-HH_mm_ss"));

            string fullExportDirectoryName =
                Path.Combine(
                    backupDestination,
                    exportDirectoryName);

            Logger.Trace("BackupController.PrepareExportDirectory: fullExportDirectoryName: {0}", fullExportDirectoryName);
            // A directory with the same name can only come from a run in the same second; it is
            // deleted with its contents so the export starts empty.
            if (Directory.Exists(fullExportDirectoryName))
            {
                Directory.Delete(
                    fullExportDirectoryName,
                    true);
            }

            Directory.CreateDirectory(
                fullExportDirectoryName);

            return fullExportDirectoryName;
        }

        /// <summary>
        /// Gets the team name from Slack's auth test on a pool thread and returns it. A not-ok
        /// response is rethrown as an exception; a timeout only logs and returns an empty string,
        /// which leaves the export directory name starting with the underscore.
        /// </summary>
        private async Task<string> GetTeamNameAsync(SlackClient client)
        {
            Logger.Trace("BackupController.GetTeamNameAsync: begin;");

            string teamName = await Task.Run<string>(() =>
            {
                string result =
                    string.Empty;

                AutoResetEvent evnt =
                    new AutoResetEvent(false);

                Exception exception = null;

                client.TestAuth(
                    (authTestResponse) =>
                    {
                        try
                        {
                            if (authTestResponse.ok)
                            {
                                result = authTestResponse.team;
                            }
                            else
                            {
                                Logger.Error("BackupController.GetTeamNameAsync: response is not ok: {0}", ObjectDumper.WriteToString(authTestResponse));
                                if (authTestResponse.error == this.missingScopeError)
                                {
                                    throw new MissingScopeException();
                                }

                                throw new InvalidOperationException("BackupController.GetTeamNameAsync: can't get team name");
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            evnt.Set();
                        }
                    });

                if (!evnt.WaitOne(this.criticalWaitTime))
                {
                    Logger.Error("BackupController.GetTeamNameAsync: don't get callback from Slack API.");
                }

                if (exception != null)
                {
                    throw exception;
                }

                return result;
            });

            Logger.Trace("BackupController.GetTeamNameAsync: end");
     
            return teamName;
        }

        /// <summary>
        /// Serializes any value to indented JSON for the export files. Settings come from
        /// Extensions.CreateSettings; the string escaping is set to EscapeHtml, which in Json.NET
        /// escapes HTML-sensitive characters and non-ASCII characters as unicode escapes, and
        /// ShouldSerializeContractResolver decides which members are written.
        /// </summary>
        private string ConvertToJson(
            object value)
        {
            var settings =
                Extensions
                    .CreateSettings(
                        value);

            settings.StringEscapeHandling =
                Newtonsoft.Json.StringEscapeHandling.EscapeHtml;

            settings.ContractResolver =
                new ShouldSerializeContractResolver();

            string json =
                Newtonsoft.Json.JsonConvert
                    .SerializeObject(
                        value,
                        Newtonsoft.Json.Formatting.Indented,
                        settings);

            return json;
        }

        /// <summary>
        /// Returns a usable access token and saves it in the config props. A saved token is checked
        /// with an auth test and reused if it passes; a missing or failing token starts the browser
        /// sign-in. An empty result, when the code exchange is not ok, is returned but not saved.
        /// </summary>
        private async Task<string> GetAccessTokenAsync()
        {
            string accessToken = string.Empty;

            // here to try to extract access token from settings file
            // because it's possible that access token has already extracted after first call of this method
            TalraRexConfigProps specificConfig = (TalraRexConfigProps)this.configProps;
            if (!string.IsNullOrEmpty(specificConfig.AccessToken))
            {
                accessToken = specificConfig.AccessToken;
            }

            bool reauthorize = false;
            if (!string.IsNullOrEmpty(accessToken))
            {
                Logger.Trace("BackupController.GetAccessTokenAsync: extracted access token from config, will check if it is expired.");
                SlackClient slackClient = new SlackClient(accessToken);
                // Builds a separate client only for the auth test; DoAsync makes its own client
                // from the token returned here.
                reauthorize = await this.IsReauthNeededAsync(slackClient);
            }
            else
            {
                Logger.Trace("BackupController.GetAccessTokenAsync: no saved access token, will authorize.");
                reauthorize = true;
            }

            if (reauthorize)
            {
                // Replaces the saved token with whatever the new sign-in returns, which is empty
                // if Slack refused the code.
                accessToken = await this.ReauthAsync();
            }

            if (!string.IsNullOrEmpty(accessToken))
            {
                Logger.Trace("BackupController.GetAccessTokenAsync: got accessToken successfully");
                // Stored on the config props object so that later runs reuse the token without a
                // sign-in.
                specificConfig.AccessToken = accessToken;
            }

            return accessToken;
        }

        /// <summary>
        /// Runs Slack's auth test for the token and returns true when the response is not ok,
        /// whatever the error. Unlike the download wrappers, a timeout here throws
        /// InvalidOperationException rather than only being logged, so MakeBackupAsync fails before
        /// any download starts.
        /// </summary>
        private async Task<bool> IsReauthNeededAsync(SlackClient slackClient)
        {
            Logger.Trace("BackupController.IsReauthNeededAsync: begin");

            bool result = false;
            result = await Task.Run<bool>(() =>
            {
                bool reauthIsNeeded = false;

                AutoResetEvent testAuthStopWaitHandle =
                                    new AutoResetEvent(false);

                // 120000 ms is 120 seconds, the same span as criticalWaitTime, written out in
                // milliseconds.
                int waitTimeoutMs = 120000;

                Exception exception = null;

                slackClient.TestAuth((authTestResponse) =>
                {
                    try
                    {
                        Logger.Trace("BackupController.IsReauthNeededAsync: authTestResponse: {0}", ObjectDumper.WriteToString(authTestResponse));
                        // if not ok in any case reauth.
                        if (!authTestResponse.ok)
                        {
                            Logger.Trace("BackupController.IsReauthNeededAsync: will reauthorize");
                            reauthIsNeeded = true;
                        }
                        else
                        {
                            Logger.Trace("BackupController.IsReauthNeededAsync: token is ok");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error("BackupController.IsReauthNeededAsync: {0}", e.ToString());
                        exception = e;
                    }
                    finally
                    {
                        // Set in finally so the waiting thread wakes even if logging the response
                        // throws.
                        testAuthStopWaitHandle.Set();
                    }
                });

                if (!testAuthStopWaitHandle.WaitOne(waitTimeoutMs))
                {
                    string message = "BackupController.IsReauthNeededAsync: can't finish auth test. Probably can't access slack.com.";
                    Logger.Error(message);
                    throw new InvalidOperationException(message);
                }

                if (exception != null)
                {
                    throw exception;
                }

                return reauthIsNeeded;
            });

            Logger.Trace("BackupController.IsReauthNeededAsync: end; result: {0}", result);
            return result;
        }

        /// <summary>
        /// Runs the browser sign-in through GetAuthInfoAsync, then exchanges the returned code for
        /// an access token on a pool thread. A not-ok exchange is logged and yields an empty
        /// string; a timeout throws. The redirect URL sent here is the one built for the authorize
        /// request.
        /// </summary>
        private async Task<string> ReauthAsync()
        {
            Logger.Trace("BackupController.ReauthAsync begin");

            // The code may be empty here if the sign-in request had no code or a wrong state; the
            // exchange is still sent with it.
            AuthInfo authInfo = await this.GetAuthInfoAsync();

            Logger.Trace("BackupController.ReauthAsync: asking slack for access token");
            var result = await Task.Run<string>(() =>
            {
                string res = string.Empty;

                AutoResetEvent accessTokenStopWaitHandle =
                    new AutoResetEvent(false);

                int waitTimeoutMs = 120000;

                Exception exception = null;

                // A static call: the exchange needs no token, only the client id, secret, redirect
                // URL and code.
                SlackClient.GetAccessToken(
                    (accessTokenResponse) =>
                    {
                        try
                        {
                            Logger.Trace("BackupController.ReauthAsync: got accessTokenResponse");

                            if (!accessTokenResponse.ok)
                            {
                                Logger.Error("BackupController.ReauthAsync: got notok accessTokenResponse: {0}", ObjectDumper.WriteToString(accessTokenResponse));
                            }
                            else
                            {
                                res = accessTokenResponse.access_token;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error("BackupController.ReauthAsync: {0}", e.ToString());
                            exception = e;
                        }
                        finally
                        {
                            accessTokenStopWaitHandle.Set();
                        }
                    },
                    this.clientId,
                    this.clientSecret,
                    authInfo.SlackRedirectUrl,
                    authInfo.Code);

                // Same 120 seconds as criticalWaitTime; failing to reach Slack ends the whole
                // backup with an exception.
                if (!accessTokenStopWaitHandle.WaitOne(waitTimeoutMs))
                {
                    string message = "BackupController.ReauthAsync: can't finish getting access token. Probably can't access slack.com.";
                    Logger.Error(message);
                    throw new InvalidOperationException(message);
                }

                if (exception != null)
                {
                    throw exception;
                }

                return res;
            });

            Logger.Trace("BackupController.ReauthAsync end");
            return result;
        }

        /// <summary>
        /// Opens a local HTTP listener, sends the browser to Slack's authorize page with this
        /// listener as the redirect, and waits for the first request to come back. It returns the
        /// redirect URL and the code from that request; the code is emptied if the request's state
        /// differs from the one sent, and the thank-you page is sent only when a code is kept.
        /// </summary>
        private async Task<AuthInfo> GetAuthInfoAsync()
        {
            string code = string.Empty;
            string slackRedirectUrl = string.Empty;
            using (var httpListener = this.CreateNewHttpListener())
            {
                if (httpListener != null)
                {
                    Logger.Trace("BackupController.GetAuthInfoAsync: created http listener");

                    // The listener has exactly one prefix, the localhost address and port chosen
                    // by CreateNewHttpListener, ending in a slash.
                    string redirectUrl =
                        httpListener.Prefixes.ElementAt(0);

                    Logger.Trace("BackupController.GetAuthInfoAsync: redirect url: {0}", redirectUrl);

                    // Appending oauth gives the /oauth path on the same port, which the listener
                    // also answers because it listens on the whole prefix.
                    slackRedirectUrl =
                        string.Format("{0}oauth", redirectUrl);

                    Logger.Trace("BackupController.GetAuthInfoAsync: slack redirect url: {0}", slackRedirectUrl);

                    // A fresh random state for each sign-in; the callback request must bring it
                    // back unchanged, which ties the code to the authorize request opened here.
                    string oauthState = this.CreateOAuthState();

                    // Requests the read and history scopes for public channels, direct messages,
                    // private channels and users, which are what the downloads above call on.
                    Uri slackAuthUri =
                        SlackClient.GetAuthorizeUri2(
                            this.clientId,
                            "channels:history, channels:read, im:read, im:history, groups:history, groups:read, users:read, users:read.email",
                            slackRedirectUrl,
                            oauthState,
                            string.Empty);

                    string authUri = slackAuthUri.AbsoluteUri;
                    Logger.Trace("BackupController.GetAuthInfoAsync: authUri: {0}", authUri);

                    Logger.Trace("BackupController.GetAuthInfoAsync: opening web browser");
                    WebLinksOpener.OpenLink(authUri);
                    Logger.Trace("BackupController.GetAuthInfoAsync: web browser has been opened");

                    // Started before the wait so that whichever request reaches the listener first
                    // is the one used.
                    Task<HttpListenerContext> getContextTask =
                        httpListener.GetContextAsync();

                    Logger.Trace("BackupController.GetAuthInfoAsync: waiting for user input in browser");
                    // Waits for the first request that reaches the listener, at most
                    // criticalWaitTime; after that the sign-in counts as never finished.
                    if (await Task.WhenAny(getContextTask, Task.Delay(this.criticalWaitTime)) == getContextTask)
                    {
                        // A faulted or cancelled context task ends the sign-in with an exception.
                        if (getContextTask.Status == TaskStatus.RanToCompletion)
                        {
                            HttpListenerRequest request =
                                getContextTask.Result.Request;

                            Logger.Trace("BackupController.GetAuthInfoAsync: request: {0}", this.PrintHttpListenerRequest(request));

                            code = request.QueryString["code"];
                            // Ordinal, case-sensitive comparison with the state sent; any
                            // difference, including a missing state, empties the code.
                            if (!string.Equals(request.QueryString["state"], oauthState, StringComparison.Ordinal))
                            {
                                Logger.Trace("BackupController.GetAuthInfoAsync: state in the request does not match");
                                code = string.Empty;
                            }

                            if (!string.IsNullOrEmpty(code))
                            {
                                Logger.Trace("BackupController.GetAuthInfoAsync: got code");

                                HttpListenerResponse response =
                                    getContextTask.Result.Response;

                                Logger.Trace("BackupController.GetAuthInfoAsync: send thank you message to web page");
                                string responseString =
                                    "<HTML><BODY>Thank you. You may now close this web page.</BODY></HTML>";

                                byte[] buffer =
                                    System.Text.Encoding.UTF8.GetBytes(
                                        responseString);

                                response.ContentLength64 =
                                    buffer.Length;

                                // Writes the page into the response stream; closing it completes
                                // the response for the browser.
                                using (Stream output =
                                    response.OutputStream)
                                {
                                    await output.WriteAsync(
                                        buffer,
                                        0,
                                        buffer.Length);

                                    output.Close();
                                }

                                // Waits five seconds after the page is written before the listener
                                // is stopped.
                                await Task.Delay(5000);

                                Logger.Trace("BackupController.GetAuthInfoAsync: stop http listener");
                                httpListener.Stop();
                            }
                            else
                            {
                                Logger.Trace("BackupController.GetAuthInfoAsync: can't find code in the request");
                            }
                        }
                        else
                        {
                            string message =
                                string.Format(
                                    "BackupController.GetAuthInfoAsync: getContextTask status is {0}",
                                    getContextTask.Status.ToString());

                            Logger.Error(message);
                            throw new InvalidOperationException(message);
                        }
                    }
                    else
                    {
                        string message = "BackupController.GetAuthInfoAsync: no user input in browser";
                        Logger.Error(message);
                        // The dedicated exception type marks the case where nobody finished the
                        // sign-in within the wait.
                        throw new NoBrowserInputException(message);
                    }
                }
                else
                {
                    string errorMessage =
                        "BackupController.GetAuthInfoAsync: can't create http listener. Probably all ports are busy.";

                    Logger.Error(errorMessage);

                    throw new InvalidOperationException(
                            errorMessage);
                }
            }

            // The code can be empty here; ReauthAsync still sends it for exchange.
            return new AuthInfo(slackRedirectUrl, code); 
        }

        /// <summary>
        /// Returns a 64-character uppercase hex string from 32 bytes of a cryptographic random
        /// generator. BitConverter writes the bytes as hex pairs joined by dashes, and removing the
        /// dashes leaves two characters per byte.
        /// </summary>
        private string CreateOAuthState()
        {
            byte[] bytes = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }

            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Builds a multi-line text of the request's properties for the trace log. Any exception
        /// while reading a property is logged and the text built up to that point is returned, so
        /// logging never stops the sign-in.
        /// </summary>
        private string PrintHttpListenerRequest(HttpListenerRequest request)
        {
            string output = string.Empty;

            try
            {
                output += Environment.NewLine;
                foreach (var acceptType in request.AcceptTypes)
                {
                    output += string.Format("AcceptType: {0}" + Environment.NewLine, acceptType);
                }
                output += string.Format("ContentEncoding: {0}" + Environment.NewLine, request.ContentEncoding.EncodingName);
                output += string.Format("ContentLength64: {0}" + Environment.NewLine, request.ContentLength64);
                output += string.Format("ContentType: {0}" + Environment.NewLine, request.ContentType);
                output += string.Format("HasEntityBody: {0}" + Environment.NewLine, request.HasEntityBody);
                // Headers are read by index, which yields the header values only.
                for (int i = 0; i < request.Headers.Count; i++)
                {
                    output += string.Format("Header: {0}" + Environment.NewLine, request.Headers[i]);
                }

                output += string.Format("HttpMethod: {0}" + Environment.NewLine, request.HttpMethod);
                output += string.Format("IsAuthenticated: {0}" + Environment.NewLine, request.IsAuthenticated);
                output += string.Format("IsLocal: {0}", request.IsLocal);
                output += string.Format("IsSecureConnection: {0}" + Environment.NewLine, request.IsSecureConnection);
                output += string.Format("IsWebSocketRequest: {0}" + Environment.NewLine, request.IsWebSocketRequest);
                output += string.Format("LocalEndPoint.Address: {0}" + Environment.NewLine, request.LocalEndPoint.Address.ToString());
                output += string.Format("LocalEndPoint.Port: {0}" + Environment.NewLine, request.LocalEndPoint.Port);
                output += string.Format("ProtocolVersion: {0}" + Environment.NewLine, request.ProtocolVersion.ToString());
                if (request.QueryString != null)
                {
                    // Query string entries are read by index as well, so only the values are
                    // listed.
                    for (int i = 0; i < request.QueryString.Keys.Count; i++)
                    {
                        output += string.Format("QueryString: {0}" + Environment.NewLine, request.QueryString[i]);
                    }
                }

                output += string.Format("RawUrl: {0}" + Environment.NewLine, request.RawUrl);
                output += string.Format("RemoteEndPoint.Address: {0}" + Environment.NewLine, request.RemoteEndPoint.Address.ToString());
                output += string.Format("RemoteEndPoint.Port: {0}" + Environment.NewLine, request.RemoteEndPoint.Port.ToString());
                output += string.Format("Url: {0}" + Environment.NewLine, request.Url.ToString());
                output += string.Format("UrlReferrer: {0}" + Environment.NewLine, request.UrlReferrer);
                output += string.Format("UserAgent: {0}" + Environment.NewLine, request.UserAgent);
                output += string.Format("UserHostAddress: {0}" + Environment.NewLine, request.UserHostAddress);
                output += string.Format("UserHostName: {0}" + Environment.NewLine, request.UserHostName);
                if (request.UserLanguages != null)
                {
                    for (int i = 0; i < request.UserLanguages.Count(); i++)
                    {
                        output += string.Format("UserLanguages: {0}" + Environment.NewLine, request.UserLanguages[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("BackupController.PrintHttpListenerRequest: exception: {0}", e.ToString());
            }

            return output;
        }

        /// <summary>
        /// Picks random ports from 49152 up to 51299, since Random.Next excludes its upper bound,
        /// and keeps trying until a listener on localhost starts on one. The started listener is
        /// returned with its single prefix, which GetAuthInfoAsync reads back as the redirect base.
        /// </summary>
        private HttpListener CreateNewHttpListener()
        {
            List<int> usedPorts = new List<int>();
            Random rnd = new Random();

            HttpListener httpListener = null;
            int newPort = -1;
            while (true)
            {
                // A new listener each attempt, since a listener that failed to start has been
                // closed and cannot be reused.
                httpListener = new HttpListener();
                newPort = rnd.Next(49152, 51300);
                if (usedPorts.Contains(newPort))
                {
                    continue;
                }

                // The trailing slash is required for a prefix, and it makes the listener answer
                // every path under this port, including /oauth.
                httpListener.Prefixes.Add(string.Format("http://localhost:{0}/", newPort));
                try
                {
                    httpListener.Start();
                }
                catch
                {
                    // Start throws when the port cannot be bound, for example when it is already
                    // taken. The listener is closed, and a fresh listener and port are then tried.
                    httpListener.Close();
                    continue;
                }

                // Records the port that started; the loop ends straight after.
                usedPorts.Add(newPort);

                break;
            }

            return httpListener;
        }
        /// <summary>
        /// State shared between a history paging loop and its callback: the loop sets Evnt and
        /// clears Exception before each request and reads them after the wait, while the callback
        /// fills Messages, HasMoreMessages, Latest and Exception.
        /// </summary>
        private class MessageHistoryCallbackParams
        {
            /// <summary>
            /// Copied from has_more of the last ok response; the paging loop repeats while it is
            /// true.
            /// </summary>
            public bool HasMoreMessages { get; set; }

            /// <summary>
            /// Upper bound for the next history request; null asks for the newest page.
            /// </summary>
            public DateTime? Latest { get; set; }

            /// <summary>
            /// Set by the callback instead of throwing, and rethrown by the paging loop.
            /// </summary>
            public Exception Exception { get; set; }

            /// <summary>
            /// Set by the callback in finally; the paging loop waits on it for at most
            /// criticalWaitTime.
            /// </summary>
            public AutoResetEvent Evnt { get; set; }

            /// <summary>
            /// Every page is appended here, newest first, for the whole paging loop.
            /// </summary>
            public List<Message> Messages { get; set; }
        }

        /// <summary>
        /// Result of the browser sign-in: the redirect URL used in the authorize request, which the
        /// code exchange must repeat, and the code, which may be empty.
        /// </summary>
        private class AuthInfo
        {
            public AuthInfo(string slackRedirectUrl, string code)
            {
                this.SlackRedirectUrl = slackRedirectUrl;
                this.Code = code;
            }

            public string SlackRedirectUrl { get; private set; }

            public string Code { get; private set; }
        }
    }
}
