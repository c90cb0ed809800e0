/*
 * Drives one puzzle cube, tracking its shown state against its answer state and animating each
 * change as a DOTween Y rotation: 0 degrees for Off, 90 for On and 180 for Cross. SetData fixes
 * the answer and the cube color, Rotate applies a player move, and SetRotateToAnswer snaps or
 * animates the cube to its solution. Rotate returns false and raises OnWrongAnswer when a move
 * contradicts the answer. IsCorrect treats an Off answer as met by either Off or Cross.
 */
using UnityEngine;
using DG.Tweening;

public class CubeController : MonoBehaviour
{
    public GameObject colorCube;

    private float rotationSpeed = 0.25f;

    private CubeState cubeState;
    private CubeState answerState;
    private Color answerColor;

    public void SetData(CubeState answerState, Color answerColor)
    {
        this.answerState = answerState;
        this.answerColor = answerColor;

        colorCube.GetComponent<Renderer>().material.color = answerColor;
    }

    /// <summary>
    /// Returns true for ignored moves: a crossed cube never changes, and a drag never turns an On
    /// cube back off. Each sequence step delays the animation by 0.05 s (sequence 4 waits 0.2 s),
    /// and only sequence 0 plays the sound, so a chain of cubes makes one sound.
    /// </summary>
    public bool Rotate(CubeMode cubeMode, bool isDrag = false, int sequence = 0)
    {
        if(cubeState == CubeState.Cross)
        {
            return true;
        }
        else if(isDrag && cubeState == CubeState.On)
        {
            return true;
        }

        if (sequence == 0)
        {
            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.RotateCube);
        }

        if (cubeMode == CubeMode.Cross)
        {
            // In cross mode, crossing a cube whose answer is On is an error: the cube is turned On
            // instead and the wrong-answer event fires.
            if (answerState == CubeState.On)
            {
                cubeState = CubeState.On;
                transform.DORotate(new Vector3(0f, 90f, 0f), rotationSpeed);
                NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnWrongAnswer", -1, ""));
                return false;
            }
            else
            {
                cubeState = CubeState.Cross;
                transform.DORotate(new Vector3(0f, 180f, 0f), rotationSpeed);
            }
        }
        else
        {
            switch (cubeState)
            {
                case CubeState.Off:
                    cubeState = CubeState.On;
                    transform.DORotate(new Vector3(0f, 90f, 0f), rotationSpeed).SetDelay(sequence * 0.05f);
                    break;
                case CubeState.On:
                    cubeState = CubeState.Off;
                    transform.DORotate(new Vector3(0f, 0f, 0f), rotationSpeed).SetDelay(sequence * 0.05f);
                    break;
            }
            // Toggling an Off-answer cube to On is an error, so it is forced to Cross, which locks
            // it against later rotations. Turning an On-answer cube Off is not treated as an
            // error.
            if (cubeState != answerState && answerState == CubeState.Off)
            {
                cubeState = CubeState.Cross;
                transform.DORotate(new Vector3(0f, 180f, 0f), rotationSpeed).SetDelay(sequence * 0.05f);
                NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnWrongAnswer", -1, ""));
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Only moves the transform and returns early when the state already matches; the caller must
    /// then update cubeState, as SetRotateToAnswer does.
    /// </summary>
    private void SetRotate(CubeState newCubeState, bool animation = false)
    {
        if (newCubeState == cubeState)
            return;

        switch (newCubeState)
        {
            case CubeState.Off:
                if (animation)
                    transform.DORotate(new Vector3(0f, 0f, 0f), rotationSpeed);
                else
                    transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                break;
            case CubeState.On:
                if (animation)
                    transform.DORotate(new Vector3(0f, 90f, 0f), rotationSpeed);
                else
                    transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                break;
            case CubeState.Cross:
                if (animation)
                    transform.DORotate(new Vector3(0f, 180f, 0f), rotationSpeed);
                else
                    transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                break;
        }
    }

    public void SetRotateToAnswer(bool animation = false, bool blankCross = false)
    {
        CubeState newCubeState = answerState;

        // With blankCross, Off answers are shown as Cross instead of Off.
        if (answerState == CubeState.Off && blankCross == true)
        {
            newCubeState = CubeState.Cross;
        }

        SetRotate(newCubeState, animation);
        cubeState = newCubeState;
    }

    public CubeState GetCubeState()
    {
        return cubeState;
    }

    public CubeState GetAnswerState()
    {
        return answerState;
    }

    public bool IsCorrect()
    {
        return (answerState == CubeState.On && cubeState == CubeState.On ||
            answerState == CubeState.Off && cubeState == CubeState.Cross ||
            answerState == CubeState.Off && cubeState == CubeState.Off);
    }
}
