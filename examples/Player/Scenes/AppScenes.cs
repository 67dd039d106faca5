// The configurator app's two scenes as the engine would load them from their scene files: each builder creates the
// GameObjects and components with the field values the scene holds (only what the code reads; missing art is a blank
// sprite, texture or material). Objects are built inactive and woken root by root, managers first, as a loaded scene is.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class AppScenes
    {
        public const string MainMenu = "MainMenu";
        public const string Configurator = "Configurator";

        /// <summary>Scene 0 is the main menu; the configurator is scene 1.</summary>
        public static void Register()
        {
            // Program loads scene 0 at start, so the main menu is what the player first builds;
            // each builder runs when its scene index or name is loaded.
            EngineHost.RegisterScene(MainMenu, 0, BuildMainMenu);
            EngineHost.RegisterScene(Configurator, 1, BuildConfigurator);
        }

        // ---- scene 0: the scene carousel ----

        static void BuildMainMenu()
        {
            GameObject canvas = Root("Canvas", typeof(RectTransform), typeof(Canvas));

            GameObject loading = Ui("LoadingPopup", canvas.transform, typeof(Image));
            Stretch(loading);
            Label("LoadingText", loading.transform, "Loading...");
            // Built active under an inactive root and then switched off, so the popup stays hidden
            // when the canvas wakes; the carousel holds it as popupChargement.
            loading.SetActive(false);

            GameObject view = Ui("ScrollView", canvas.transform, typeof(ScrollRect), typeof(MagneticScrollView));
            Stretch(view);
            GameObject content = Ui("Content", view.transform, typeof(HorizontalLayoutGroup));
            // Centre anchors with a 400 by 300 size give the content a fixed box in the middle of
            // the view, the same size as each slot.
            Place(content, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(400, 300), Vector2.zero);
            var layout = content.GetComponent<HorizontalLayoutGroup>();
            layout.spacing = 40;
            layout.childAlignment = TextAnchor.MiddleCenter;
            // With child control and force expand off, the layout group only positions the slots
            // and keeps the 400 by 300 size each one gets from Place.
            layout.childControlWidth = layout.childControlHeight = false;
            layout.childForceExpandWidth = layout.childForceExpandHeight = false;

            var scroll = view.GetComponent<ScrollRect>();
            scroll.content = (RectTransform)content.transform;
            scroll.vertical = false;
            // Unrestricted lets the content be dragged past its bounds without being clamped back,
            // and with inertia off it stops as soon as the drag ends.
            scroll.movementType = ScrollRect.MovementType.Unrestricted;
            scroll.inertia = false;

            var carousel = view.GetComponent<MagneticScrollView>();
            carousel.popupChargement = loading;
            carousel.facing = Direction.FORWARD;
            // The curves are private serialized fields, so they are set by reflection; this one
            // goes from 1 at time 0 to 0.5 at time 1.
            Serialized(carousel, "scaleCurve", AnimationCurve.Linear(0, 1, 1, 0.5f));
            Serialized(carousel, "alphaCurve", AnimationCurve.Linear(0, 1, 1, 0.2f));
            Serialized(carousel, "orderCurve", AnimationCurve.Linear(0, 10, 1, 0));
            // A constant curve: the value is 0 at every time from 0 to 1.
            Serialized(carousel, "offsetXCurve", AnimationCurve.Constant(0, 1, 0));

            // Each entry: a slot in the content, whose first child (with its own Canvas) is the item.
            GameObject slot = Ui("ConfiguratorSlot", content.transform);
            Place(slot, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(400, 300), Vector2.zero);
            // The slot only places the entry; the item is its first child and carries the Canvas,
            // the Button and the item script.
            GameObject item = Ui("ConfiguratorItem", slot.transform, typeof(Canvas), typeof(Image), typeof(Button), typeof(MagneticScrollView_Item));
            Stretch(item);
            // Override sorting lets this nested canvas use its own sorting order instead of its
            // parent's.
            item.GetComponent<Canvas>().overrideSorting = true;
            Serialized(item.GetComponent<MagneticScrollView_Item>(), "sceneName", Configurator);
            Label("ConfiguratorItemText", item.transform, "Configurator");

            canvas.SetActive(true);
        }

        // ---- scene 1: the configurator ----

        static void BuildConfigurator()
        {
            // A 4 by 4 texture, the whole of it as the rect and a centred pivot: one blank sprite
            // shared by every button and icon below.
            Sprite blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));

            // Managers (singletons set in Awake).
            GameObject system = Root("SystemManager", typeof(SystemManager));
            GameObject maths = Root("Maths", typeof(Maths));
            GameObject cameraManager = Root("CameraManager", typeof(Camera_Manager));
            GameObject uiManagerObject = Root("UIManager", typeof(UI_Manager));
            GameObject machineManagerObject = Root("MachineManager", typeof(MachineManager));
            GameObject dragController = Root("DragController", typeof(DragController));
            GameObject autoRotationManager = Root("AutoRotationManager", typeof(AutoRotationManager));
            GameObject analytics = Root("AppAnalytics", typeof(ZenlevikAnalytics));
            GameObject zoom = Root("ZoomController", typeof(ZoomController));
            ZoomController zoomController = zoom.GetComponent<ZoomController>();
            // Private serialized zoom settings: speeds of 0.5 and 5 for the two pairs of speed
            // fields, and minimum distances of 1 and 3.
            Serialized(zoomController, "speedZoomProduit", 0.5f);
            Serialized(zoomController, "speedZoomMachine", 0.5f);
            Serialized(zoomController, "speedZoomProduitPC", 5f);
            Serialized(zoomController, "speedZoomMachinePC", 5f);
            Serialized(zoomController, "minDistanceProduit", 1f);
            Serialized(zoomController, "minDistanceMachine", 3f);

            // The render panel's own singletons come with the prefab that UI_Manager.StartConfigurator instantiates.
            system.GetComponent<SystemManager>().canvasRTPrefab = EngineHost.NewPrefab("CanvasRT", typeof(CanvasRT_Manager), typeof(CanvasRT_Render));

            // Fetched here because the camera placement below reads its start position and
            // rotation; its Awake has not run yet, so these are the values the fields start with.
            MachineManager machineManager = machineManagerObject.GetComponent<MachineManager>();

            // Cameras: the 3D render (with the shadow camera on it) and the UI camera.
            GameObject cameraRender = Root("CameraRender", typeof(Camera), typeof(Camera_Setter), typeof(ELBELIA_Blend_Rt));
            cameraRender.transform.position = machineManager.cameraStartPostion;
            cameraRender.transform.rotation = Quaternion.Euler(machineManager.cameraStartRotation);
            cameraRender.GetComponent<Camera_Setter>().cameraType = CameraType.CameraRender;
            // A child of the render camera, so it follows that camera's position and rotation.
            GameObject cameraShadow = Child("CameraShadow", cameraRender.transform, typeof(Camera), typeof(Camera_Setter));
            cameraShadow.GetComponent<Camera_Setter>().cameraType = CameraType.CameraShadow;
            var blend = cameraRender.GetComponent<ELBELIA_Blend_Rt>();
            // The blend material uses the hidden BlendRt shader, and the shadow camera is handed
            // to the blend script as camMoteur.
            blend.mat = new Material(Shader.Find("Hidden/BlendRt"));
            blend.camMoteur = cameraShadow.GetComponent<Camera>();
            GameObject cameraCanvas = Root("CameraCanvas", typeof(Camera), typeof(Camera_Setter));
            // The UI camera sits 1000 units up, far from the ring, which stays at the origin.
            cameraCanvas.transform.position = new Vector3(0, 1000, 0);
            cameraCanvas.GetComponent<Camera_Setter>().cameraType = CameraType.CameraCanvas;

            // The UI.
            GameObject canvasObject = Root("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasController));
            Canvas canvas = canvasObject.GetComponent<Canvas>();
            // Screen Space Camera draws the canvas through the UI camera on a plane 10 units in
            // front of it.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = cameraCanvas.GetComponent<Camera>();
            canvas.planeDistance = 10;

            GameObject carouselPanel = Ui("CarouselPanel", canvasObject.transform);
            Stretch(carouselPanel);
            carouselPanel.SetActive(false);

            GameObject renderPanel = Ui("RenderPanel", carouselPanel.transform, typeof(RawImage), typeof(CanvasRT_Panel));
            Stretch(renderPanel);
            renderPanel.GetComponent<CanvasRT_Panel>().resolTextDebug = Label("ResolutionText", renderPanel.transform, "");
            // Hidden at start; User.Aim finds the panel only while it is active, so 3D objects
            // cannot be touched before something shows it.
            renderPanel.SetActive(false);

            GameObject selectMachine = Label("SelectMachine", carouselPanel.transform, "Touch a machine").gameObject;
            // Anchored at bottom centre, 400 by 40, with its centre 40 pixels above the bottom
            // edge.
            Place(selectMachine, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(400, 40), new Vector2(0, 40));
            // Of the three arrows, only the ring arrow starts visible.
            CanvasGroup arrowCircle = Arrow("ArrowCircle", carouselPanel.transform, true);
            CanvasGroup arrow180 = Arrow("Arrow180", carouselPanel.transform, false);
            CanvasGroup arrow360 = Arrow("Arrow360", carouselPanel.transform, false);

            // Both left buttons are anchored to the top-left corner, 60 pixels in and 40 or 100
            // down; the lock button mirrors this from the top-right corner.
            Button returnButton = ButtonAt("ReturnButton", carouselPanel.transform, blank, new Vector2(0, 1), new Vector2(60, -40));
            Button mainMenuButton = ButtonAt("MainMenuButton", carouselPanel.transform, blank, new Vector2(0, 1), new Vector2(60, -100));
            Button cadenasButton = ButtonAt("CadenasButton", carouselPanel.transform, blank, new Vector2(1, 1), new Vector2(-60, -40));

            GameObject popup = Ui("PopupInfo", carouselPanel.transform, typeof(Image), typeof(PopupInfo));
            // Anchors from 0.7 to 1 across and 0 to 1 down, with a zero size: the popup fills the
            // right 30% of the canvas at full height.
            Place(popup, new Vector2(0.7f, 0), new Vector2(1, 1), Vector2.zero, Vector2.zero);
            PopupInfo popupInfo = popup.GetComponent<PopupInfo>();
            GameObject header = Ui("HeaderImage", popup.transform, typeof(Image));
            // The header is 100 tall and stretched across the top, and its centre sits 50 below
            // the top edge, so its top lines up with the popup's top.
            Place(header, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 100), new Vector2(0, -50));
            popupInfo.headerImg = header.GetComponent<Image>();
            popupInfo.titleText = Label("Title", popup.transform, "");
            popupInfo.descriptionText = Label("Description", popup.transform, "");
            popupInfo.linkButton = ButtonAt("LinkButton", popup.transform, blank, new Vector2(0.5f, 0), new Vector2(0, 60));

            GameObject lockPopup = Ui("PopupCadenas", carouselPanel.transform, typeof(Image), typeof(PopupCadenas));
            Place(lockPopup, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(400, 300), Vector2.zero);
            PopupCadenas popupCadenas = lockPopup.GetComponent<PopupCadenas>();
            popupCadenas.passwordInput = Field("CodeInput", lockPopup.transform, new Vector2(0, 40));
            popupCadenas.validButton = ButtonAt("ValidButton", lockPopup.transform, blank, new Vector2(0.5f, 0.5f), new Vector2(80, -60));
            popupCadenas.cancelButton = ButtonAt("CancelButton", lockPopup.transform, blank, new Vector2(0.5f, 0.5f), new Vector2(-80, -60));
            popupCadenas.cadenasButton = cadenasButton;
            popupCadenas.returnButton = returnButton;
            popupCadenas.openCadenas = blank;
            // A second sprite, so that the closed and open lock images are different objects.
            popupCadenas.closeCadenas = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            // The lock and unlock prompts are held as GameObjects so that one or the other can be
            // shown.
            popupCadenas.textLock = Label("TextLock", lockPopup.transform, "Type the code to lock this view").gameObject;
            popupCadenas.textUnlock = Label("TextUnlock", lockPopup.transform, "Type the code to unlock").gameObject;
            popupInfo.popupCadenas = popupCadenas;

            GameObject passwordPanel = Ui("PasswordPanel", canvasObject.transform, typeof(Image), typeof(ConnexionPanel));
            Stretch(passwordPanel);
            ConnexionPanel connexion = passwordPanel.GetComponent<ConnexionPanel>();
            connexion.InputField = Field("PasswordInput", passwordPanel.transform, new Vector2(0, 40));
            // The Password content type masks what is typed into this field.
            connexion.InputField.contentType = InputField.ContentType.Password;
            connexion.button = ButtonAt("PasswordButton", passwordPanel.transform, blank, new Vector2(0.5f, 0.5f), new Vector2(0, -40));
            connexion.carouselPanel = carouselPanel;

            CanvasController canvasController = canvasObject.GetComponent<CanvasController>();
            // CanvasController's serialized fields take the render panel and popup transforms, and
            // a speed of 8.
            Serialized(canvasController, "canvasRectTrans", renderPanel.transform);
            Serialized(canvasController, "popupInfos", popup.transform);
            Serialized(canvasController, "speed", 8f);

            UI_Manager ui = uiManagerObject.GetComponent<UI_Manager>();
            ui.canvas = canvas;
            ui.camCanvas = cameraCanvas;
            ui.CanvasRTPanel = renderPanel;
            ui.returnButton = returnButton;
            ui.popupInfo = popupInfo;
            ui.popupCadenas = popupCadenas;
            ui.selectMachine = selectMachine;
            ui.arrowCircle = arrowCircle;
            ui.arrow180 = arrow180;
            ui.arrow360 = arrow360;

            // The 3D carousel: the ring, the machines' parent turned so that a machine at angle a comes in front when the
            // ring is at 360 - a, the selection trigger (ignored by ray casts) and the ring's arrow.
            GameObject circle = Root("Circle", typeof(AutoRotation));
            circle.GetComponent<AutoRotation>().speedRotation = 5;
            GameObject circleMesh = Child("CircleMesh", circle.transform, typeof(MeshFilter), typeof(MeshRenderer));
            GameObject machinesParent = Child("Machines", circle.transform);
            machinesParent.transform.localEulerAngles = new Vector3(0, 90, 0);
            GameObject trigger = Root("SelectionTrigger", typeof(BoxCollider));
            // Layer 2 is Unity's built-in Ignore Raycast layer; User.Look also skips this object
            // because it is a trigger.
            trigger.layer = 2;
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            GameObject arrow = Root("CircleArrow", typeof(MeshFilter), typeof(MeshRenderer), typeof(FadeArrow));
            arrow.transform.position = new Vector3(0, 0, -12);
            arrow.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // The 3D arrow is linked to the UI ring arrow's CanvasGroup.
            arrow.GetComponent<FadeArrow>().canvasGroupRef = arrowCircle;

            // Three machine prefabs with two products each.
            machineManager.machines = new[]
            {
                Machine("A", "Machine A", "The first machine of the range.", "Product A1", "Product A2"),
                Machine("B", "Machine B", "The second machine of the range.", "Product B1", "Product B2"),
                Machine("C", "Machine C", "The third machine of the range.", "Product C1", "Product C2"),
            };
            machineManager.machinesParent = machinesParent.transform;
            machineManager.theCircle = circle.transform;
            machineManager.theCircleMesh = circleMesh;
            machineManager.returnButton = returnButton.GetComponent<Image>();
            machineManager.returnSprite = blank;
            machineManager.showLink = true;
            machineManager.canvasController = canvasController;
            machineManager.btnReturnMainMenu = mainMenuButton;
            // A straight line from value 1 at time -1 to value 0 at time 1, so at time 0 it gives
            // 0.5.
            machineManager.curve = AnimationCurve.Linear(-1, 1, 1, 0);
            machineManager.distanceCam = 12;
            machineManager.distanceCamProduit = 4;

            // Dragging turns the ring itself, and the machines' parent turns with it.
            dragController.GetComponent<DragController>().targetToRotate = circle.transform;

            // Roots wake in this order. Every object built under them (the slot, the shadow
            // camera, the ring's children) wakes with its root, while the carousel and render
            // panels stay inactive inside the canvas.
            foreach (GameObject root in new[] { system, maths, cameraManager, uiManagerObject, machineManagerObject, dragController,
                autoRotationManager, analytics, zoom, cameraRender, cameraCanvas, canvasObject, circle, trigger, arrow })
                root.SetActive(true);
        }

        /// <summary>A machine prefab: box collider, auto rotation, shadow, mesh, motors, label and two product groups.</summary>
        static MachineBehaviour Machine(string id, string machineName, string description, params string[] products)
        {
            // A prefab rather than a scene root; User.Find also matches its name with "(Clone)"
            // appended, so a copy of it can be reached by the same name.
            GameObject root = EngineHost.NewPrefab("Machine" + id, typeof(MachineBehaviour), typeof(BoxCollider), typeof(AutoRotation), typeof(MachineShadow));
            var box = root.GetComponent<BoxCollider>();
            // The centre at 1.5 with a size of 3 makes the box span heights 0 to 3 above the
            // machine's origin.
            box.center = new Vector3(0, 1.5f, 0);
            box.size = new Vector3(3, 3, 3);
            root.GetComponent<AutoRotation>().speedRotation = 10;
            root.GetComponent<MachineShadow>().shadowMachine = Child("Machine" + id + "Shadow", root.transform);

            var machine = root.GetComponent<MachineBehaviour>();
            machine.machineName = machineName;
            machine.description = description;
            machine.mesh = Child("Machine" + id + "Mesh", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
            machine.moteurs = Child("Machine" + id + "Motors", root.transform);
            GameObject label = Child("Machine" + id + "Label", root.transform, typeof(TextMesh));
            // The name label floats at 3.5, half a unit above the top of the collider.
            label.transform.localPosition = new Vector3(0, 3.5f, 0);
            machine.nameText = label.GetComponent<TextMesh>();

            // One group per product name, in the order the names are given.
            machine.produitsParents = new GameObject[products.Length];
            for (int i = 0; i < products.Length; i++)
            {
                // For id "A", the product at index 0 gets "A1" and the one at index 1 gets "A2";
                // these names the group, the product and its URL.
                string productId = id + (i + 1);
                GameObject group = Child("Products" + productId, root.transform);
                machine.produitsParents[i] = group;
                GameObject productObject = Child("Product" + productId, group.transform, typeof(ProduitMonobehaviour), typeof(BoxCollider), typeof(AutoRotation));
                // The first product sits low on the left at (-0.8, 1) and any later one sits high
                // on the right at (0.8, 2.2), so a third product would take the second's place.
                productObject.transform.localPosition = new Vector3(i == 0 ? -0.8f : 0.8f, i == 0 ? 1f : 2.2f, 0);
                productObject.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
                productObject.GetComponent<AutoRotation>().speedRotation = 20;
                var product = productObject.GetComponent<ProduitMonobehaviour>();
                product.name = products[i];
                product.description = "What " + products[i] + " does, its sizes and options.";
                // The URL uses the id in lower case, so "A1" becomes "a1" at the end of the path.
                product.url = "https://example.com/products/" + productId.ToLowerInvariant();
            }
            return machine;
        }

        // ---- building blocks ----

        /// <summary>A root object, inactive until the scene wakes it.</summary>
        static GameObject Root(string name, params Type[] components)
        {
            // A RectTransform has to be given to the constructor because it replaces the
            // Transform; the other components are added after the object is switched off.
            var go = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // Switching the object off before adding components keeps their Awake from running
            // until the scene wakes the root.
            go.SetActive(false);
            foreach (Type t in components)
                if (go.GetComponent(t) == null) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// Children are not switched off themselves; they sleep and wake with their root.
        /// </summary>
        static GameObject Child(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            // Passing false keeps the local position, rotation and scale, so each child starts at
            // its parent's origin.
            go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// The size is added to the span between the anchors, and the position is measured from the
        /// anchor point; with equal anchors this is a fixed box.
        /// </summary>
        static void Place(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 size, Vector2 position)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.sizeDelta = size;
            rt.anchoredPosition = position;
        }

        /// <summary>
        /// Anchors at the corners with a zero size and offset make the object exactly cover its
        /// parent.
        /// </summary>
        static void Stretch(GameObject go) => Place(go, Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);

        static Text Label(string name, Transform parent, string text)
        {
            GameObject go = Ui(name, parent, typeof(Text));
            // A label stretches across its parent's width and is 40 tall, centred vertically.
            Place(go, new Vector2(0, 0.5f), new Vector2(1, 0.5f), new Vector2(0, 40), Vector2.zero);
            var label = go.GetComponent<Text>();
            label.text = text;
            return label;
        }

        static Button ButtonAt(string name, Transform parent, Sprite sprite, Vector2 anchor, Vector2 position)
        {
            GameObject go = Ui(name, parent, typeof(Image), typeof(Button));
            // Every button is 100 by 50, anchored at a single point and offset by position from
            // it.
            Place(go, anchor, anchor, new Vector2(100, 50), position);
            go.GetComponent<Image>().sprite = sprite;
            return go.GetComponent<Button>();
        }

        static InputField Field(string name, Transform parent, Vector2 position)
        {
            GameObject go = Ui(name, parent, typeof(Image), typeof(InputField));
            Place(go, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(300, 50), position);
            var field = go.GetComponent<InputField>();
            // The field's text is shown by a child label named after the field with "Text"
            // appended, as in "CodeInputText".
            field.textComponent = Label(name + "Text", go.transform, "");
            return field;
        }

        static CanvasGroup Arrow(string name, Transform parent, bool active)
        {
            GameObject go = Ui(name, parent, typeof(CanvasGroup), typeof(Image));
            Place(go, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(200, 60), new Vector2(0, 100));
            // Only the active flag differs between arrows, so the caller decides which one starts
            // visible.
            go.SetActive(active);
            return go.GetComponent<CanvasGroup>();
        }

        /// <summary>A private [SerializeField] value, as the scene file sets it.</summary>
        static void Serialized(object component, string field, object value)
        {
            // Only fields declared on the component's own type are found; a wrong name makes
            // GetField return null and the call then throws. The value must match the field's
            // type, which is why the floats are written as 0.5f and not 0.5.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        }
    }
}
