/*
 * Swaps the car model shown in the selection area. When a car is picked, each model under the
 * parent container is sent to its exit state. The coroutine then waits for the polled Animator to
 * reach the "Disable" state and destroys that model. Finally, the chosen car's prefab is
 * instantiated under the parent and its entrance is played. carIndex carries the picked ID from
 * the coroutine to CreateCarSelected, and animChar holds the newest model's Animator so that
 * tapping the 3D button can trigger its own animation.
 */
using Api4;
using RSP;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CarSelectionAnim_ctrl : MonoBehaviour
{

    private int carIndex;
    private Animator animChar;

    [SerializeField] private CharacterManager_scrObj m_characterManager;
    [SerializeField] private GameObject m_parentContentCar;
    [SerializeField] private UIButton_view m_character3D;

    private IEnumerator c_ExitAnimationCharacter;


    void Start()
    {


        // Removing before adding keeps this handler from being registered twice on the button.
        m_character3D.onClick.RemoveListener(PlayAnimCharacter);
        m_character3D.onClick.AddListener(PlayAnimCharacter);
    }


    void Update()
    {
    }

    public void PlayAnimCharacter()
    {
        Debug.Log("Playing Own Animation");
        // animChar is only assigned in CreateCarSelected, so this relies on a car model having
        // been created first.
        animChar.SetInteger("animState", 3);
    }

    public void SetSelected(int carID)
    {
        Debug.Log("CarSelection: Animando el Exit");

        FillCategoryPlayerBar(carID);
    }

    public void FillCategoryPlayerBar(int carID)
    {

        // Stopping the running sequence lets a quick second pick cancel the first; the cancelled
        // run never reaches its onComplete, so only the latest pick creates a car.
        if (c_ExitAnimationCharacter != null)
        {
            StopCoroutine(c_ExitAnimationCharacter);
        }

        c_ExitAnimationCharacter = ExitAnimationCharacter(carID, CreateCarSelected);
        StartCoroutine(c_ExitAnimationCharacter);
    }

    private IEnumerator ExitAnimationCharacter(int carID, System.Action onComplete = null)
    {
        Animator anim = new Animator();
        int indexChild = 0;

        if (m_parentContentCar.transform.childCount != 0)
        {
            Debug.Log("CarSelection: Prev Selection");
            for (int i = 0; i < m_parentContentCar.transform.childCount; i++)
            {
                anim = m_parentContentCar.transform.GetChild(i).GetComponent<Animator>();
                anim.SetInteger("animState", 1);
                Debug.Log("CarSelection: IndexChild" + i);
                indexChild = i;
            }

            // Every child got state 1, but only the Animator from the last loop pass is polled
            // here, and only that child (indexChild) is destroyed below.
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Disable"))
            {
                yield return null;
            }


            Debug.Log("CarSelection: ChildCount" + m_parentContentCar.transform.childCount);
            Transform child = m_parentContentCar.transform.GetChild(indexChild);
            Destroy(child.gameObject);
            Debug.Log("CarSelection: Destroying Char");
        }


        // With no children, the coroutine reaches this point before any yield, so onComplete runs
        // synchronously inside the StartCoroutine call.
        carIndex = carID;

        if (onComplete != null)
            onComplete();
    }

    private void CreateCarSelected()
    {
        Character_smodel carSelected;
        if (m_characterManager.GetCharacter(carIndex, out carSelected))
        {
            Debug.Log("CarSelection: PrevInstantiate");
            GameObject currCharSelection = Instantiate(carSelected.selectablePrefab);
            Animator anim = currCharSelection.GetComponent<Animator>();
            anim.Play("Entrance");
            currCharSelection.transform.SetParent(m_parentContentCar.transform);
            currCharSelection.transform.localPosition = Vector3.zero;
            currCharSelection.transform.localRotation = Quaternion.identity;
            animChar = anim;
        }

        PlayAnimCharacter();
    }
}
