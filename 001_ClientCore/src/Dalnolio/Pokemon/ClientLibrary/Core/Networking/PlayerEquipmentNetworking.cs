/*
 * Wraps the client's equipment, forging, jewel and relic server commands as Unity coroutines. Each
 * internal Co method builds a request object and starts the inherited CoSendRequest with a command
 * code, the expected response type and a private callback. It then yields the entry stored under
 * that same command code in LastGameErrorCodeByCommand as its final value. When the send succeeds
 * and the response result is Ok, several callbacks pass the response data on to
 * PlayerEquipmentLogic or BackpackLogic. The callbacks check success in one of two ways: some test
 * the NetworkRequestStatus argument, while others test the header's protocol status code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// Each operation pairs a coroutine with a callback taking (status, header, response). The
    /// callback is passed as a method group to CoSendRequest, whose generic argument names the
    /// response type. That generic argument and the callback's third parameter type must therefore
    /// match, or the call will not compile.
    /// </summary>
    public class PlayerEquipmentNetworking : NetworkingBase
    {
        #region Refresh Platue Equipment
        /// <summary>
        /// The caller runs this coroutine with StartCoroutine or iterates it directly. The last
        /// value it yields is the error code recorded for the refresh command.
        /// </summary>
        internal IEnumerator CoRefreshPlayerEquipment(Guid equipmentId, byte lockedAttributeTag)
        {
            RefreshPlayerEquipmentRequest request = new RefreshPlayerEquipmentRequest()
            {
                EquipmentId = equipmentId,
                LockedAttributeTag = lockedAttributeTag,
            };

            // Yielding a started Coroutine makes this method wait until the send coroutine has
            // finished. Because of this, the error code read on the next line is taken after the
            // exchange rather than before it.
            yield return StartCoroutine(CoSendRequest<RefreshPlayerEquipmentResponse>(CommandCodes.RefreshPlatePlayerEquipmentRequest,
                request, RefreshPlayerEquipmentCallback));
            // The command code used for this lookup must be the same one used for the send. If it
            // were another code, the caller would receive a different command's result.
            yield return LastGameErrorCodeByCommand[CommandCodes.RefreshPlatePlayerEquipmentRequest];
        }

        private void RefreshPlayerEquipmentCallback(NetworkRequestStatus status,
            IPacketHeader header, RefreshPlayerEquipmentResponse response)
        {
            // Here both the request status and the response result must be Ok before any local
            // state is touched. On any other outcome nothing changes locally, and the caller sees
            // only the yielded error code.
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // The whole response object is handed over, so the logic side reads whichever
                    // fields it needs.
                    GameManager.Instance.PlayerEquipmentLogic.RefreshPlayerEquipmentCallback(response);
                }
            }
        }
        #endregion

        /// <summary>
        /// The only thing the request carries about the equipment is its Guid, wrapped in a
        /// SimpleGuidRequest.
        /// </summary>
        internal IEnumerator CoLevelUpEquipment(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest()
            {
                Id = id,
            };

            yield return StartCoroutine(CoSendRequest<LevelUpPlayerEquipmentResponse>(CommandCodes.LevelUpPlayerEquipmentRequest,
                request, LevelUpEquipmentResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpPlayerEquipmentRequest];
        }

        private void LevelUpEquipmentResponseCallback(NetworkRequestStatus status,
            IPacketHeader header, LevelUpPlayerEquipmentResponse response)
        {
            // This callback, like the fusion and forge callbacks below it, checks
            // header.StatusCode against ProtocolStatusCodes.Success instead of the status
            // argument.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    
                }
            }
        }
        /// <summary>
        /// Only each equipment's Id is sent, in list order. For example, three items produce three
        /// ids. An empty list sends a request with no ids. A null list throws when the foreach
        /// first runs, which is on the first MoveNext of this iterator, not at the call.
        /// </summary>
        internal IEnumerator CoFusionEquipment(List<PlayerEquipment> equipments)
        {
            FusionPlayerEquipmentRequest request = new FusionPlayerEquipmentRequest();
            foreach (var equipment in equipments)
            {
                request.ConsumeEquipmentIds.Add(equipment.Id);
            }
            yield return StartCoroutine(CoSendRequest<FusionPlayerEquipmentResponse>(CommandCodes.FusionPlayerEquipmentRequest,
                request, FusionEquipmentResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.FusionPlayerEquipmentRequest];
        }

        private void FusionEquipmentResponseCallback(NetworkRequestStatus status,
            IPacketHeader header, FusionPlayerEquipmentResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // The new fusion point and the list of returned equipments are applied
                    // together in one call.
                    Game.PlayerEquipmentLogic.FusionResultSucceed(response.FusionPoint, response.Equipments);
                }
            }
        }

        /// <summary>
        /// The request is empty, so the client supplies nothing here. The forge offer comes
        /// entirely from the response.
        /// </summary>
        internal IEnumerator CoGetForgePlayerEquipment()
        {
            EmptyRequest request = new EmptyRequest();

            yield return StartCoroutine(CoSendRequest<GetForgePlayerEquipmentTemplateResponse>(CommandCodes.GetForgePlayerEquipmentRequest,
                request, GetForgePlayerEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetForgePlayerEquipmentRequest];
        }

        private void GetForgePlayerEquipmentCallback(NetworkRequestStatus status,
            IPacketHeader header, GetForgePlayerEquipmentTemplateResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // The template id, together with its random and relic attribute data, is
                    // stored as the current forge offer.
                    Game.PlayerEquipmentLogic.SetCanForgeEquipment(response.EquipmentTemplateId, response.RandomAttributes, response.RelicAttributes);
                }
            }
        }


        /// <summary>
        /// This refresh feeds the same SetCanForgeEquipment call as the get above. Whichever of the
        /// two callbacks runs last determines the offer that is stored.
        /// </summary>
        internal IEnumerator CoRefreshForgePlayerEquipment()
        {
            EmptyRequest request = new EmptyRequest();

            yield return StartCoroutine(CoSendRequest<RefreshForgePlayerEquipmentTemplateResponse>(CommandCodes.RefreshForgePlayerEquipmentRequest,
                request, RefreshForgePlayerEquipmentResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.RefreshForgePlayerEquipmentRequest];
        }

        private void RefreshForgePlayerEquipmentResponseCallback(NetworkRequestStatus status, 
            IPacketHeader header, RefreshForgePlayerEquipmentTemplateResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    Game.PlayerEquipmentLogic.SetCanForgeEquipment(response.EquipmentTemplateId, response.RandomAttributes, response.RelicAttributes);
                }
            }
        }

        /// <summary>
        /// No template or equipment id is sent with this request. The offer that gets forged is
        /// therefore not chosen by this method.
        /// </summary>
        internal IEnumerator CoForgePlayerEquipment()
        {
            EmptyRequest request = new EmptyRequest();

            yield return StartCoroutine(CoSendRequest<ForgePlayerEquipmentResponse>(CommandCodes.ForgePlayerEquipmentRequest,
                request, ForgePlayerEquipmentResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ForgePlayerEquipmentRequest];
        }

        private void ForgePlayerEquipmentResponseCallback(NetworkRequestStatus status,
            IPacketHeader header, ForgePlayerEquipmentResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // The forged equipment and the fusion point are recorded first. After that,
                    // the forge offer is replaced by the template and attributes carried in the
                    // same response.
                    Game.PlayerEquipmentLogic.SetFusionPointAndNewEquipment(response.FusionPoint, response.Equipment);
                    Game.PlayerEquipmentLogic.SetCanForgeEquipment(response.EquipmentTemplateId, response.RandomAttributes, response.RelicAttributes);
                }
            }
        }

        /// <summary>
        /// The string argument is sent unchanged as the request's TemplateId.
        /// </summary>
        internal IEnumerator CoHonorForgePlayerEquipment(string tempId)
        {
            SimpleTemplateIdRequest request = new SimpleTemplateIdRequest()
            {
                TemplateId = tempId,
            };

            yield return StartCoroutine(CoSendRequest<HonorForgePlayerEquipmentResponse>(CommandCodes.HonorForgePlayerEquipmentRequest,
                request, HonorForgePlayerEquipmentResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.HonorForgePlayerEquipmentRequest];
        }
        private void HonorForgePlayerEquipmentResponseCallback(NetworkRequestStatus status,
            IPacketHeader header, HonorForgePlayerEquipmentResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // Honor, fusion point and the resulting equipment are passed together, so the
                    // logic side applies them in a single step.
                    Game.PlayerEquipmentLogic.HonorForgePlayerEquipmentResult(response.Honor, response.FusionPoint, response.Equipment);
                }
            }
        }

        /// <summary>
        /// This sends the general arena info command code. Its response is routed only to the
        /// honor-related setter on PlayerEquipmentLogic.
        /// </summary>
        internal IEnumerator CoGetArenaInfoForHonor()
        {
            EmptyRequest request = new EmptyRequest();

            yield return StartCoroutine(CoSendRequest<GetArenaInfoResponse>(CommandCodes.GetArenaInfoRequest,
                request, GetArenaInfoForHonorResponseCallback));
            // The error code is looked up under the shared arena command code, not under any key
            // specific to this honor path.
            yield return LastGameErrorCodeByCommand[CommandCodes.GetArenaInfoRequest];
        }

        private void GetArenaInfoForHonorResponseCallback(NetworkRequestStatus status,
            IPacketHeader header, GetArenaInfoResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    Game.PlayerEquipmentLogic.SetArenaInfoForHonor(response.ArenaInfo);
                }
            }
        }
        /// <summary>
        /// Replacing and adding build the same request type and differ only in command code. Part
        /// selects the slot and the Guid names the equipment to put in it.
        /// </summary>
        internal IEnumerator CoReplacePlayerEquipment(PlayerEquipmentPart part, Guid equipGuid)
        {
            AddOrChangePlayerEquipmentRequest request = new AddOrChangePlayerEquipmentRequest()
            {
                Part = part,
                NewPlayerEquipment = equipGuid,
            };

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.ReplacePlayerEquipmentRequest,
                request, ReplacePlayerEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ReplacePlayerEquipmentRequest];
        }

        private void ReplacePlayerEquipmentCallback(NetworkRequestStatus status, 
            IPacketHeader header, ErrorCodeResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
            	
            }
        }

        /// <summary>
        /// The fields are the same as in CoReplacePlayerEquipment. Only AddPlayerEquipmentRequest
        /// as the command code sets this operation apart.
        /// </summary>
        internal IEnumerator CoAddPlayerEquipment(PlayerEquipmentPart part, Guid equipmentId)
        {
            AddOrChangePlayerEquipmentRequest request = new AddOrChangePlayerEquipmentRequest()
            {
                Part = part,
                NewPlayerEquipment = equipmentId,
            };

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.AddPlayerEquipmentRequest,
                request, AddPlayerEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.AddPlayerEquipmentRequest];
        }

        private void AddPlayerEquipmentCallback(NetworkRequestStatus status, 
            IPacketHeader header, ErrorCodeResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    
                }
            }
        }

        /// <summary>
        /// Position is a byte, so it can only range from 0 to 255. No further range check is made
        /// before the request is sent. The response is read as a SimpleGameMoneyResponse.
        /// </summary>
        internal IEnumerator CoDrillPlayerEquipment(Guid equipmentId, byte position)
        {
            DrillPlayerEquipmentRequest request = new DrillPlayerEquipmentRequest()
            {
                EquipmentId = equipmentId,
                Position = position,
            };

            yield return StartCoroutine(CoSendRequest<SimpleGameMoneyResponse>(CommandCodes.DrillPlayerEquipmentRequest,
                request, DrillPlayerEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.DrillPlayerEquipmentRequest];
        }

        private void DrillPlayerEquipmentCallback(NetworkRequestStatus status, 
            IPacketHeader header, SimpleGameMoneyResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {

                }
            }
        }
        /// <summary>
        /// One request can carry several positions. The list is set on the request as given, and an
        /// empty or null list is not rejected here.
        /// </summary>
        internal IEnumerator CoDigoutJewel(Guid equipmentId, List<byte> positions)
        {
            DigoutJewelRequest request = new DigoutJewelRequest()
            {
                EquipmentId = equipmentId,
                Positions = positions,
            };

            yield return StartCoroutine(CoSendRequest<FightPointResponse>(CommandCodes.DigoutJewelPlayerEquipmentRequest,
                request, DigoutJewelCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.DigoutJewelPlayerEquipmentRequest];
        }

        private void DigoutJewelCallback(NetworkRequestStatus status, 
            IPacketHeader header, FightPointResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {

                }
            }
        }

        /// <summary>
        /// The jewel is named by a string id, and the socket by the same byte position used for
        /// drilling.
        /// </summary>
        internal IEnumerator CoInlayJewel(Guid equipmentId, byte position, string jewelId)
        {
            InlayJewelRequest request = new InlayJewelRequest()
            {
                EquipmentId = equipmentId,
                Position = position,
                JewelId = jewelId,
            };

            yield return StartCoroutine(CoSendRequest<FightPointResponse>(CommandCodes.InlayJewelPlayerEquipmentRequest,
                request, InlayJewelCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.InlayJewelPlayerEquipmentRequest];
        }
        private void InlayJewelCallback(NetworkRequestStatus status, 
            IPacketHeader header, FightPointResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {

                }
            }
        }

        /// <summary>
        /// This addresses a jewel by the equipment it sits in and its position there. That differs
        /// from CoLevelUpJewel, which takes a template id.
        /// </summary>
        internal IEnumerator CoLevelUpEquippedJewel(Guid equipmentId, byte position)
        {
            LevelUpEquippedJewelRequest request = new LevelUpEquippedJewelRequest()
            {
                EquipmentId = equipmentId,
                Position = position,
            };

            yield return StartCoroutine(CoSendRequest<LevelUpEquippedJewelResponse>(CommandCodes.LevelUpEquippedJewelRequest,
                request, LevelUpEquippedJewelCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpEquippedJewelRequest];
        }
        private void LevelUpEquippedJewelCallback(NetworkRequestStatus status, 
            IPacketHeader header, LevelUpEquippedJewelResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // On success, the full response goes to PlayerEquipmentLogic rather than to
                    // the backpack.
                    GameManager.Instance.PlayerEquipmentLogic.LevelUpEquippedJewelCallback(response);
                }
            }
        }

        /// <summary>
        /// The jewel is named only by its template id, so no equipment is involved in this request.
        /// </summary>
        internal IEnumerator CoLevelUpJewel(string templateId)
        {
            SimpleTemplateIdRequest request = new SimpleTemplateIdRequest()
            {
                TemplateId = templateId,
            };

            yield return StartCoroutine(CoSendRequest<LevelUpJewelResponse>(CommandCodes.LevelUpJewelRequest,
                request, LevelUpJewelCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpJewelRequest];
        }
        private void LevelUpJewelCallback(NetworkRequestStatus status, 
            IPacketHeader header, LevelUpJewelResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    // On success, the result goes to BackpackLogic, unlike the equipped-jewel
                    // level-up above, which goes to PlayerEquipmentLogic.
                    GameManager.Instance.BackpackLogic.LevelUpJewelCallback(response);
                }
            }
        }

        /// <summary>
        /// The template id is sent in the request's JewelItemId field. Count is a uint, so it can
        /// be zero but never negative, and it is not checked before sending.
        /// </summary>
        internal IEnumerator CoDisassembleJewel(string templateId, uint count)
        {
            DisassembleJewelRequest request = new DisassembleJewelRequest()
            {
                JewelItemId = templateId,
                Count = count,
            };

            yield return StartCoroutine(CoSendRequest<DisassembleJewelResponse>(CommandCodes.DisassembleJewelRequest,
                request, DisassembleJewelCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.DisassembleJewelRequest];
        }
        private void DisassembleJewelCallback(NetworkRequestStatus status, 
            IPacketHeader header, DisassembleJewelResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {

                }
            }
        }

        /// <summary>
        /// The request names only the slot to clear, not the equipment that occupies it.
        /// </summary>
        internal IEnumerator CoRemovePlayerEquipment(PlayerEquipmentPart part)
        {
            RemovePlayerEquipmentRequest request = new RemovePlayerEquipmentRequest()
            {
                Part = part,
            };

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.RemovePlayerEquipmentRequest,
                request, RemovePlayerEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.RemovePlayerEquipmentRequest];
        }
        private void RemovePlayerEquipmentCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    
                }
            }
        }
        /// <summary>
        /// The first argument fills FromEquipmentId and the second fills ToEquipmentId. Swapping
        /// the arguments therefore swaps the two roles sent to the server.
        /// </summary>
        internal IEnumerator CoInheritRelicEquipment(Guid fromId, Guid toId)
        {
            InheritRelicRequest request = new InheritRelicRequest()
            {
                FromEquipmentId = fromId,
                ToEquipmentId = toId,
            };

            yield return StartCoroutine(CoSendRequest<InheritRelicResponse>(CommandCodes.InheritRelicPlayerEquipmentRequest,
                request, InheritRelicEquipmentCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.InheritRelicPlayerEquipmentRequest];
        }
        private void InheritRelicEquipmentCallback(NetworkRequestStatus status, IPacketHeader header, InheritRelicResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    
                }
            }
        }

        /// <summary>
        /// The first Guid becomes the request's EquipmentId, and the list becomes
        /// ConsumeEquipmentIds. Unlike CoFusionEquipment, this method takes ids directly instead of
        /// reading them from PlayerEquipment objects.
        /// </summary>
        internal IEnumerator CoRelicEquipmentEat(Guid guid, List<Guid> consumGuids)
        {
            LevelUpRelicRequest request = new LevelUpRelicRequest()
            {
                EquipmentId = guid,
                ConsumeEquipmentIds = consumGuids,
            };

            // The relic level-up command code is used both for the send here and for the
            // error-code lookup that follows.
            yield return StartCoroutine(CoSendRequest<LevelUpRelicResponse>(CommandCodes.LevelUpRelicPlayerEquipmentRequest,
                request, RelicEquipmentEatCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpRelicPlayerEquipmentRequest];
        }
        private void RelicEquipmentEatCallback(NetworkRequestStatus status, IPacketHeader header, LevelUpRelicResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == GameErrorCode.Ok)
                {
                    
                }
            }
        }
    }
}
