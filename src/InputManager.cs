/*
 * Holds the player's chosen input slot, 0 to 8, or -1 for none; taps and UI buttons set it, and
 * Update replaces it every frame with the keyboard reading.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Update overwrites this every frame, so a value set by a tap or button lasts only until this
    /// component's next Update.
    /// </summary>
    public int PlayerInputIndex = -1;

    /// <summary>
    /// Maps key releases in a 3×3 grid, Q W E, A S D, Z X C, to 0..8 row by row; if several are
    /// released in one frame the last check wins, so C beats Q. Returns -1 when none was released.
    /// </summary>
    private int KeyboardInputIndex()
    {
        int Result = -1;

        if (Input.GetKeyUp(KeyCode.Q))
        {
            Result = 0;
        }
        if (Input.GetKeyUp(KeyCode.W))   //Get the inputted output - 2nd prototype (Keyboard input)
        {
            Result = 1;
        }
        if (Input.GetKeyUp(KeyCode.E))
        {
            Result = 2;
        }

        if (Input.GetKeyUp(KeyCode.A))
        {
            Result = 3;
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            Result = 4;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            Result = 5;
        }


        if (Input.GetKeyUp(KeyCode.Z))
        {
            Result = 6;
        }
        if (Input.GetKeyUp(KeyCode.X))
        {
            Result = 7;
        }
        if (Input.GetKeyUp(KeyCode.C))
        {
            Result = 8;
        }


        return Result;
    }

    /// <summary>
    /// Takes the button's index and also hides the position markers.
    /// </summary>
    public void SelectInputArrow(InputButton button)
    {
        PlayerInputIndex = button.myIndex;

        MechanicsScript.Inst._PositionMarker.HideMarkers();          
    }


    public void TapInput0()
    {
        PlayerInputIndex = 0;
    }
    public void TapInput1()
    {
        PlayerInputIndex = 1;
    }
    public void TapInput2()
    {
        PlayerInputIndex = 2;
    }
    public void TapInput3()
    {
        PlayerInputIndex = 3;
    }
    public void TapInput4()
    {
        PlayerInputIndex = 4;
    }
    public void TapInput5()
    {
        PlayerInputIndex = 5;
    }
    public void TapInput6()
    {
        PlayerInputIndex = 6;
    }
    public void TapInput7()
    {
        PlayerInputIndex = 7;
    }
    public void TapInput8()
    {
        PlayerInputIndex = 8;
    }



    public void ResetPlayerInputIndex()
    {
        PlayerInputIndex = -1;
    }

    // Use this for initialization
    void Start()
    {
        PlayerInputIndex = -1;
    }

    // Update is called once per frame
    void Update()
    {        
            PlayerInputIndex = KeyboardInputIndex();
    }


}
