/*
 * Holds one editor action, as a set of flags and values, that CreatorUI.addAction receives. Each
 * constructor fills a different combination and leaves the rest at zero, false or null. The object
 * constructor records a GameObject and its previous position. The dust constructor records a list
 * of created dust times, the two StarDrag constructors record a star (one of them with an original
 * time and position), and the Event constructor records a destruction carrying an Event. Which
 * getters return meaningful data depends on the isDust, isStar, isCreation and isDestruction flags
 * set by the chosen constructor.
 */
using UnityEngine;
using System.Collections.Generic;

class CreatorAction
{

    private GameObject actionObj;

    private Vector3 actionOldPosition = Vector3.zero;
    private bool actionCreation;

    private bool actionIsStar;
    private bool actionIsDust;
    /// <summary>
    /// Dust times in seconds, matching the keys of CreatorDust's dust dictionary; the list
    /// reference is stored as given, so CreatorDust passes in a fresh copy.
    /// </summary>
    private List<float> listOfDust;
    private float actionStarOriTime;

    private bool actionDestruction;
    private int actionStarPos;
    private Event actionEvent;

    public CreatorAction(GameObject go, Vector3 oldPosition, bool creation)
    {
        actionObj = go;
        actionOldPosition = oldPosition;
        actionCreation = creation;
        actionIsStar = false;
        actionIsDust = false;
        listOfDust = null;
        actionStarOriTime = 0;
        actionDestruction = false;
        actionStarPos = 0;
        actionEvent = null;
    }

    public CreatorAction(List<float> dust)
    {
        actionObj = null;
        actionOldPosition = Vector3.zero;
        actionCreation = true;
        actionIsStar = false;
        actionIsDust = true;
        listOfDust = dust;
        actionStarOriTime = 0;
        actionDestruction = false;
        actionStarPos = 0;
        actionEvent = null;
    }

    public CreatorAction(StarDrag sd, bool creation)
    {
        actionObj = sd.gameObject;
        actionOldPosition = Vector3.zero;
        actionCreation = creation;
        actionIsStar = true;
        actionIsDust = false;
        listOfDust = null;
        actionStarOriTime = 0;
        actionDestruction = false;
        actionStarPos = 0;
        actionEvent = null;
    }

    /// <summary>
    /// A null newStar yields a destruction record with no object; pos is 0 when omitted.
    /// </summary>
    public CreatorAction(StarDrag newStar, float originalTime, int pos = 0)
    {
        actionObj = newStar == null ? null : newStar.gameObject;
        actionOldPosition = Vector3.zero;
        actionCreation = false;
        actionIsStar = true;
        actionIsDust = false;
        listOfDust = null;
        actionStarOriTime = originalTime;
        actionDestruction = newStar == null;
        actionStarPos = pos;
        actionEvent = null;
    }

    public CreatorAction(Event e)
    {
        actionObj = null;
        actionOldPosition = Vector3.zero;
        actionCreation = false;
        actionIsStar = false;
        actionIsDust = false;
        listOfDust = null;
        actionStarOriTime = 0;
        actionDestruction = true;
        actionStarPos = 0;
        actionEvent = new Event(e);
    }

    /// <summary>
    /// Copies field by field, so the dust list, the GameObject and the Event are shared with cpy,
    /// not duplicated.
    /// </summary>
    public CreatorAction(CreatorAction cpy)
    {
        actionObj = cpy.actionObj;
        actionOldPosition = cpy.actionOldPosition;
        actionCreation = cpy.actionCreation;
        actionIsStar = cpy.actionIsStar;
        actionIsDust = cpy.actionIsDust;
        listOfDust = cpy.listOfDust;
        actionStarOriTime = cpy.actionStarOriTime;
        actionDestruction = cpy.actionDestruction;
        actionStarPos = cpy.actionStarPos;
        actionEvent = cpy.actionEvent;
    }

    public Event getEvent() {
        return actionEvent;
    }

	public GameObject getObject()
    {
        return actionObj;
    }

    public Vector3 getOldPosition()
    {
        return actionOldPosition;
    }

    public bool isCreation()
    {
        return actionCreation;
    }

    public bool isStar()
    {
        return actionIsStar;
    }

    public bool isDust()
    {
        return actionIsDust;
    }

    public List<float> getListOfCreatedDust()
    {
        return listOfDust;
    }

    /// <summary>
    /// Looks the StarDrag up on actionObj on each call; dust, Event and null-star actions leave
    /// actionObj null, so this only suits star or object actions.
    /// </summary>
    public StarDrag getStarDrag()
    {
        return actionObj.GetComponent<StarDrag>();
    }

    public float getStarOriTime()
    {
        return actionStarOriTime;
    }

    public bool isDestruction()
    {
        return actionDestruction;
    }

    public int getStarPos()
    {
        return actionStarPos;
    }
}
