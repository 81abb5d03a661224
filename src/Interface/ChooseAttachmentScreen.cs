/*
 * Lets the player cycle hats on the menu car, see each hat's name, description and price, and buy
 * it before starting the level. On entry the list of choices is rebuilt with an empty no-hat entry
 * first. ChangeAttachment swaps the hat over a short delay, flings the old one away as a physics
 * prop and records the choice in LevelConfigurator. SetScreenState then picks the buy button's
 * look and which buttons work from store state, ownership and coin balance. The
 * changingAttachments flag and a 0.2 second cooldown keep swaps from overlapping.
 */
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Services;
using cydarel.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class ChooseAttachmentScreen : BaseMenuScreen
    {
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button BackButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button NextButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button PreviousButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button PlayButton;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Text AttachmentNameText;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Text AttachmentDescriptionText;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Button BuyButton;
        /// <summary>
        /// Resolved once in Initialize as the first Text and Image found on the buy button itself
        /// or its children. SetScreenState and the buy handler restyle the button through them, so
        /// a button without them keeps its look.
        /// </summary>
        private Text buyButtonText;
        private Image buyButtonImage;
        [FullInspector.InspectorCategory("Hierarchy")]
        public Text PriceText;

        /// <summary>
        /// Text and colour pairs for the buy button, one per state: no store item or inactive
        /// store, owned or no hat, a purchase in progress, too few coins, and affordable.
        /// </summary>
        [FullInspector.InspectorCategory("Setup")]
        public ButtonSetup UnavailableButtonSetup;
        [FullInspector.InspectorCategory("Setup")]
        public ButtonSetup OwnedButtonSetup;
        [FullInspector.InspectorCategory("Setup")]
        public ButtonSetup AvailableButtonSetup;
        [FullInspector.InspectorCategory("Setup")]
        public ButtonSetup BuyingButtonSetup;
        [FullInspector.InspectorCategory("Setup")]
        public ButtonSetup NotEnoughCoinsButtonSetup;
        /// <summary>
        /// Shown instead of a name and description while the no-hat entry is selected.
        /// </summary>
        [FullInspector.InspectorCategory("Setup")]
        public string EmptyAttachmentName;
        [FullInspector.InspectorCategory("Setup")]
        public string EmptyAttachmentDescription;

        /// <summary>
        /// True while ChangeAttachment runs. Left and Right refuse to start another swap until it
        /// clears, so only one coroutine edits the car's hat slot at a time.
        /// </summary>
        private bool changingAttachments = false;

        /// <summary>
        /// Taken from PlayerMenuSpawn on each StateEnter; every method here reads or changes its
        /// hat slot.
        /// </summary>
        private PlayerMenuCar menuCar;

        /// <summary>
        /// Cycle order for Left and Right, rebuilt on each entry; index 0 is always null, meaning
        /// no hat.
        /// </summary>
        private List<Attachment> hatAttachments = new List<Attachment>();

        [Serializable]
        public class ButtonSetup
        {
            public string Text;
            public Color Color;
        }

        public override void Initialize(Menu menu)
        {
            base.Initialize(menu);

            if (BackButton)
            {
                BackButton.onClick.AddListener(() =>
                {
					Back();
                });
            }

            if (NextButton)
            {
                NextButton.onClick.AddListener(() =>
                {
					Right();
                });
            }
			if (PreviousButton)
			{
				PreviousButton.onClick.AddListener(() =>
				{
					Left();
				});
			}

			if (PlayButton)
			{
				PlayButton.onClick.AddListener(() =>
				{
					Play();
				});
			}

            if (BuyButton)
            {
                buyButtonText = BuyButton.GetComponentInChildren<Text>();
                buyButtonImage = BuyButton.GetComponentInChildren<Image>();
                // Buying acts on the hat currently fitted to the menu car. While the purchase
                // runs, buy, play and back are disabled and the button shows the buying look. They
                // are restored only when the purchase has settled and the data refresh that
                // follows resolves; SetScreenState then re-reads ownership and coins.
                BuyButton.onClick.AddListener(() =>
                {
                    Attachment attachment = menuCar.Attachments[AttachmentSlot.Hat];
                    if (!attachment)
                    {
                        return;
                    }

					// With no active store service the click does nothing and the screen keeps its
					// current state.
					if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive())
					{
						if (buyButtonText)
						{
							buyButtonText.text = BuyingButtonSetup.Text;
						}
						if (buyButtonImage)
						{
							buyButtonImage.color = BuyingButtonSetup.Color;
						}
						if (BuyButton)
						{
							BuyButton.interactable = false;
						}
						if (PlayButton)
						{
							PlayButton.interactable = false;
						}
						if (BackButton)
						{
							BackButton.interactable = false;
						}

						ServiceManager.Instance.StoreService.PurchaseItem(attachment.StoreItem).Finally(() =>
						{
							if (ServiceManager.Instance.DataService != null)
							{
								ServiceManager.Instance.DataService.RefreshData().Then(() =>
								{
									SetScreenState(attachment);
								});
							}
						});
					}
				});
            }
        }

        /// <summary>
        /// Rebuilds the hat list from the PartRepository entries whose slot is Hat, behind a
        /// leading null. It also destroys hats discarded on earlier visits and starts with no hat
        /// fitted.
        /// </summary>
        public override void StateEnter()
        {
            base.StateEnter();

			GoogleAnalytics.Client.SendScreenHit("choose attachment");

            menuCar = PlayerMenuSpawn.Instance.Car;

            hatAttachments.Clear();
            hatAttachments.Add(null);

            List<Attachment> allhats = PartRepository.Instance.CarAttachments.FindAll(a => { return a.Slot == AttachmentSlot.Hat; });

            hatAttachments.AddRange(allhats);

            // Clears away discarded hats from a previous visit.
            attachmentHistory.ForEach(a => { if (a) Destroy(a.gameObject); });
            attachmentHistory.Clear();

            // Starting from hatAttachments[0] means every visit begins with the car bare, and
            // ChangeAttachment resets LevelConfigurator's hat slot to null.
            StartCoroutine(ChangeAttachment(AttachmentSlot.Hat, hatAttachments[0]));
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            if (InTransition)
            {
                return;
            }

            // Controls
            if (InputWrapper.Instance.Forward && (!PlayButton || PlayButton.interactable))
            {
                Play();
                return;
            }
            else if (InputWrapper.Instance.Back && (!BackButton || BackButton.interactable))
            {
                Back();
                return;
            }
            else if (InputWrapper.Instance.Left)
            {
                Left();
                return;
            }
            else if (InputWrapper.Instance.Right)
            {
                Right();
                return;
            }
        }

        /// <summary>
        /// Hats taken off the car, oldest first. They stay in the scene as loose physics props
        /// until more than 15 pile up or the screen is entered again.
        /// </summary>
        private List<Attachment> attachmentHistory = new List<Attachment>();

        /// <summary>
        /// Detaches the current hat, launches it away, waits 0.2 seconds, fits the new one, and
        /// after the frame ends reads back the fitted instance to update the screen.
        /// LevelConfigurator stores the list entry passed in, not the fitted instance, so the null
        /// entry records no hat.
        /// </summary>
        IEnumerator ChangeAttachment(AttachmentSlot slot, Attachment attachment)
        {
            changingAttachments = true;

            Attachment previousAttachment = menuCar.DetachAttachment(slot);
            

            if (previousAttachment)
            {
                attachmentHistory.Add(previousAttachment);
            }

            // The old hat gets a velocity change of length 12 in a random mix of the car's forward
            // and up directions, plus a random spin.
            if (previousAttachment && previousAttachment.Rigidbody)
            {
                previousAttachment.Rigidbody.AddForce((menuCar.transform.forward * UnityEngine.Random.value + menuCar.transform.up * UnityEngine.Random.value).normalized * 12f, ForceMode.VelocityChange);
                previousAttachment.Rigidbody.AddRelativeTorque(UnityEngine.Random.insideUnitSphere * 5000f);
            }

            // Older discarded hats are kicked again by an explosion centred on the car, with
            // radius 5 and upward modifier 1, so the pile keeps moving.
            foreach (var item in attachmentHistory)
            {
                if (item != previousAttachment)
                {
                    item.Rigidbody.AddExplosionForce(10f, menuCar.transform.position, 5f, 1f, ForceMode.VelocityChange);
                }
            }

            // The delay lets the old hat clear the car before the new one appears; it matches the
            // 0.2 second cooldown in Left and Right.
            yield return new WaitForSeconds(0.2f);
			
            menuCar.CreateAttachment(slot, attachment);

            // The fitted instance is read back only after the frame ends. If the slot has no entry
            // then, instance stays null and SetScreenState shows the no-hat state.
            yield return new WaitForEndOfFrame();

            Attachment instance = null;
            if (menuCar.Attachments.ContainsKey(slot))
            {
                instance = menuCar.Attachments[slot];
            }

            if (!LevelConfigurator.Instance.Attachments.ContainsKey(slot))
            {
                LevelConfigurator.Instance.Attachments.Add(slot, attachment);
            }
            else
            {
                LevelConfigurator.Instance.Attachments[slot] = attachment;
            }

            SetScreenState(instance);

            // Only one hat is removed per swap, so the history settles at 15: when a 16th is
            // added, the oldest is dropped and its GameObject destroyed if it still exists.
            if (attachmentHistory.Count > 15)
            {
                Attachment attachmentToDestroy = attachmentHistory[0];
                attachmentHistory.RemoveAt(0);

                if (attachmentToDestroy)
                {
                    Destroy(attachmentToDestroy.gameObject);
                }
            }

            changingAttachments = false;
        }

        /// <summary>
        /// Picks one of five layouts. No hat: owned look, Play enabled. No store item or inactive
        /// store: unavailable, Play disabled. Owned per LocalStore inventory: owned look, Play
        /// enabled. Not owned and short of coins: price shown, Play disabled. Not owned and
        /// affordable: buy enabled, Play disabled. Back stays enabled in each case, so a hat must
        /// be absent or owned before the level can start.
        /// </summary>
        private void SetScreenState(Attachment instance)
        {
            IStoreService storeService = ServiceManager.Instance.StoreService;
            // The Unity null check also treats a destroyed instance as no hat.
            if (instance == null)
            {
                if (AttachmentNameText)
                {
                    AttachmentNameText.text = EmptyAttachmentName;
                }
                if (AttachmentDescriptionText)
                {
                    AttachmentDescriptionText.text = EmptyAttachmentDescription;
                }

                if (buyButtonText)
                {
                    buyButtonText.text = OwnedButtonSetup.Text;
                }
                if (buyButtonImage)
                {
                    buyButtonImage.color = OwnedButtonSetup.Color;
                }
                if (BuyButton)
                {
                    BuyButton.interactable = false;
                }
                if (PriceText)
                {
                    PriceText.text = "-";
                }

                if (PlayButton)
                {
                    PlayButton.interactable = true;
                }
                if (BackButton)
                {
                    BackButton.interactable = true;
                }

                return;
            }

            if (instance)
            {
                if (AttachmentNameText)
                {
                    AttachmentNameText.text = instance.Name;
                }
                if (AttachmentDescriptionText)
                {
                    AttachmentDescriptionText.text = instance.Description;
                }

                // Both a store item on the hat and a running store are required; the ownership and
                // price checks below rely on them.
                bool active = instance.StoreItem != null && storeService != null && storeService.IsActive();
                
                if (!active)
                {
                    if (buyButtonText)
                    {
                        buyButtonText.text = UnavailableButtonSetup.Text;
                    }
                    if (buyButtonImage)
                    {
                        buyButtonImage.color = UnavailableButtonSetup.Color;
                    }
                    if (BuyButton)
                    {
                        BuyButton.interactable = false;
                    }
                    if (PriceText)
                    {
                        PriceText.text = "-";
                    }

                    if (PlayButton)
                    {
                        PlayButton.interactable = false;
                    }
                    if (BackButton)
                    {
                        BackButton.interactable = true;
                    }

                    return;
                }

                if (active)
                {
                    bool itemInInventory = LocalStore.Inventory.Contains(instance.StoreItemId);
                    if (itemInInventory)
                    {
                        if (buyButtonText)
                        {
                            buyButtonText.text = OwnedButtonSetup.Text;
                        }
                        if (buyButtonImage)
                        {
                            buyButtonImage.color = OwnedButtonSetup.Color;
                        }
                        if (BuyButton)
                        {
                            BuyButton.interactable = false;
                        }
                        if (PriceText)
                        {
                            PriceText.text = "-";
                        }

                        if (PlayButton)
                        {
                            PlayButton.interactable = true;
                        }
                        if (BackButton)
                        {
                            BackButton.interactable = true;
                        }

                        return;
                    }

                    if (!itemInInventory)
                    {
                        // Example: a hat priced 50 with 49 coins shows the not-enough-coins look;
                        // with exactly 50 the else branch makes the buy button active.
                        int currency = storeService.GetCurrency();
                        if (currency < instance.StoreItem.VirtualCurrencyPrice)
                        {
                            if (buyButtonText)
                            {
                                buyButtonText.text = NotEnoughCoinsButtonSetup.Text;
                            }
                            if (buyButtonImage)
                            {
                                buyButtonImage.color = NotEnoughCoinsButtonSetup.Color;
                            }
                            if (BuyButton)
                            {
                                BuyButton.interactable = false;
                            }
                            if (PriceText)
                            {
                                PriceText.text = instance.StoreItem.VirtualCurrencyPrice.ToString();
                            }

                            if (PlayButton)
                            {
                                PlayButton.interactable = false;
                            }
                            if (BackButton)
                            {
                                BackButton.interactable = true;
                            }
                        }
                        else
                        {
                            if (currency >= instance.StoreItem.VirtualCurrencyPrice)
                            {
                                if (buyButtonText)
                                {
                                    buyButtonText.text = AvailableButtonSetup.Text;
                                }
                                if (buyButtonImage)
                                {
                                    buyButtonImage.color = AvailableButtonSetup.Color;
                                }
                                if (BuyButton)
                                {
                                    BuyButton.interactable = true;
                                }
                                if (PriceText)
                                {
                                    PriceText.text = instance.StoreItem.VirtualCurrencyPrice.ToString();
                                }

                                if (PlayButton)
                                {
                                    PlayButton.interactable = false;
                                }
                                if (BackButton)
                                {
                                    BackButton.interactable = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the level chosen in LevelConfigurator through the loading flow with IntroScreen.
        /// </summary>
        private void Play()
        {
            GameMenu.Instance.Loading<IntroScreen>(LevelConfigurator.Instance.Level.SceneName);
        }

        private void Back()
        {
            GameMenu.Instance.ChangeScreen<ChooseCarScreen>(true);
        }

        private float lastChange;

        private void Right()
        {
            if (Time.time - lastChange < 0.2f)
            {
                return;
            }

            if (changingAttachments)
            {
                return;
            }
            lastChange = Time.time;

            Attachment currentAttachment = null;
            if (menuCar.Attachments.ContainsKey(AttachmentSlot.Hat))
            {
                currentAttachment = menuCar.Attachments[AttachmentSlot.Hat];
            }

            // The fitted hat is an instance, not the list entry, so entries are matched by Name as
            // well as by reference; the reference test also matches the leading null when no hat
            // is fitted. Example with [null, A, B]: fitted B gives index 2, then (2 + 1) % 3 = 0,
            // the no-hat entry. If nothing matches, FindIndex gives -1 and the next index is 0.
            int currentIndex = hatAttachments.FindIndex((a) => { return a == currentAttachment || (currentAttachment && a && a.Name == currentAttachment.Name); });
            currentIndex = (currentIndex + 1) % hatAttachments.Count;

            StartCoroutine(ChangeAttachment(AttachmentSlot.Hat, hatAttachments[currentIndex]));
        }

        private void Left()
        {
            if (Time.time - lastChange < 0.2f)
            {
                return;
            }

            if (changingAttachments)
            {
                return;
            }
            lastChange = Time.time;

            Attachment currentAttachment = null;
            if (menuCar.Attachments.ContainsKey(AttachmentSlot.Hat))
            {
                currentAttachment = menuCar.Attachments[AttachmentSlot.Hat];
            }

            int currentIndex = hatAttachments.FindIndex((a) => { return a == currentAttachment || (currentAttachment && a && a.Name == currentAttachment.Name); });
            // Adding Count before the modulo keeps the index non-negative: with three entries,
            // index 0 becomes (0 - 1 + 3) % 3 = 2, and an unmatched -1 becomes 1.
            currentIndex = (currentIndex - 1 + hatAttachments.Count) % hatAttachments.Count;

            StartCoroutine(ChangeAttachment(AttachmentSlot.Hat, hatAttachments[currentIndex]));
        }
    }
}
