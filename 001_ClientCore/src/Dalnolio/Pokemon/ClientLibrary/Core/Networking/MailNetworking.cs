/*
 * Runs the client's mail requests: opening the mailbox, reading, deleting, and collecting
 * attachments. Each public coroutine sends one command through the base class's CoSendRequest and
 * waits for it to finish. It then yields the error code that LastGameErrorCodeByCommand holds for
 * that command, so a caller can take that code as the coroutine's last yielded value. Callbacks
 * for the list and attachment commands pass successful responses on to
 * GameManager.Instance.MailLogic. The read and delete callbacks do nothing, so those commands
 * change no local mail state here.
 */
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
  public class MailNetworking : NetworkingBase
  {
    public IEnumerator CoOpenMailBox()
    {
      yield return this.StartCoroutine(this.CoSendRequest<GetMailListResponse>(CommandCodes.OpenMailBox, (PacketBodyBase) new EmptyRequest(), new System.Action<NetworkRequestStatus, IPacketHeader, GetMailListResponse>(this.OpenMailBoxCallback)));
      // The error code is read only after the request coroutine above has finished, so it holds
      // the result of this request rather than an earlier one.
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.OpenMailBox];
    }

    private void OpenMailBoxCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      GetMailListResponse response)
    {
      // Mail data reaches MailLogic only when the transport status is Ok and the server's Result
      // is zero; any other outcome leaves the mail list as it was.
      if (status != NetworkRequestStatus.Ok || response.Result != 0U)
        return;
      GameManager.Instance.MailLogic.SetMailListFromResponse(response);
    }

    public IEnumerator CoReadMail(ulong pid)
    {
      // The mail is named by one ulong id sent in a SimpleUlongIdRequest; nothing in the reply is
      // processed locally.
      yield return this.StartCoroutine(this.CoSendRequest<ErrorCodeResponse>(CommandCodes.ReadMail, (PacketBodyBase) new SimpleUlongIdRequest()
      {
        Id = pid
      }, new System.Action<NetworkRequestStatus, IPacketHeader, ErrorCodeResponse>(this.ReadMailCallback)));
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.ReadMail];
    }

    /// <summary>
    /// Left empty, so the caller sees the outcome of reading a mail only through the error code
    /// yielded after the request.
    /// </summary>
    private void ReadMailCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      ErrorCodeResponse response)
    {
    }

    public IEnumerator CoGetMailAttachments(ulong pid)
    {
      yield return this.StartCoroutine(this.CoSendRequest<GetMailAttachmentResponse>(CommandCodes.GetMailAttachment, (PacketBodyBase) new SimpleUlongIdRequest()
      {
        Id = pid
      }, new System.Action<NetworkRequestStatus, IPacketHeader, GetMailAttachmentResponse>(this.GetMailAttachmentsCallback)));
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.GetMailAttachment];
    }

    private void GetMailAttachmentsCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      GetMailAttachmentResponse response)
    {
      if (status != NetworkRequestStatus.Ok || response.Result != 0U)
        return;
      GameManager.Instance.MailLogic.GetMailAttachmentsCallback(response);
    }

    public IEnumerator CoDeleteMail(List<ulong> pids)
    {
      // The caller's list is placed in the request as it is, so every id in it is sent in one
      // RemoveMail command.
      yield return this.StartCoroutine(this.CoSendRequest<ErrorCodeResponse>(CommandCodes.RemoveMail, (PacketBodyBase) new SimpleUlongIdListRequest()
      {
        Ids = pids
      }, new System.Action<NetworkRequestStatus, IPacketHeader, ErrorCodeResponse>(this.DeleteMailCallback)));
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.RemoveMail];
    }

    private void DeleteMailCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      ErrorCodeResponse response)
    {
    }

    public IEnumerator CoGetAllMailAttachments()
    {
      yield return this.StartCoroutine(this.CoSendRequest<GetAllMailAttachmentsResponse>(CommandCodes.GetAllMailAttachment, (PacketBodyBase) new EmptyRequest(), new System.Action<NetworkRequestStatus, IPacketHeader, GetAllMailAttachmentsResponse>(this.GetAllMailAttachmentsCallback)));
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.GetAllMailAttachment];
    }

    private void GetAllMailAttachmentsCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      GetAllMailAttachmentsResponse response)
    {
      // This callback checks the header's protocol status code, not the status argument the other
      // callbacks test, and also requires a Result of zero.
      if (header.StatusCode != ProtocolStatusCodes.Success || response.Result != 0U)
        return;
      GameManager.Instance.MailLogic.GetAllMailAttachmentsCallback(response);
    }

    public IEnumerator CoDeleteAllMails()
    {
      yield return this.StartCoroutine(this.CoSendRequest<ErrorCodeResponse>(CommandCodes.RemoveAllMail, (PacketBodyBase) new EmptyRequest(), new System.Action<NetworkRequestStatus, IPacketHeader, ErrorCodeResponse>(this.DeleteAllMailsCallback)));
      yield return (object) this.LastGameErrorCodeByCommand[CommandCodes.RemoveAllMail];
    }

    private void DeleteAllMailsCallback(
      NetworkRequestStatus status,
      IPacketHeader header,
      ErrorCodeResponse response)
    {
    }

    protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(
      CommandCodes command,
      PacketBodyBase requestPacketBody)
    {
      // Gives the default value, which is null for reference-type bodies, so no fake response is
      // built for any mail command.
      return default (TResponseBody);
    }
  }
}
