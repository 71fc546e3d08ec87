/*
 * Lays out Items as a vertical stack that scrolls by dragging and expands a tapped item through
 * its Animator. Start registers pointer and drag handlers on an EventTrigger and runs the first
 * layout. OnDrag keeps _scrollPosition within 0 to _totalHeight and lays the items out again,
 * while OnPointerUp treats short presses as taps and sets the "IsExpanded" bools. Update repeats
 * UpdatePositions for ExpandDuration seconds after each expand, so positions follow the animated
 * heights.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

public class SFList : MonoBehaviour
{
    public RectTransform[] Items;
    public float Spacing = 5f;
    public float ExpandDuration = 1f;

    private float _scrollPosition;
    private float _lastPosY;
    private float _totalHeight;
    /// <summary>
    /// Starting at -1 keeps Update from laying out again on the first frames, as long as
    /// ExpandDuration is at most 1.
    /// </summary>
    private float _lastExpandTime = -1;
    private RectTransform _rectTransform;
    private Vector2 _clickPos;
    private Animator _expandedItem;

    // Use this for initialization
    void Start()
    {
        Debug.Log("testStart");
        _rectTransform = GetComponent<RectTransform>();
        AddEventHandler(EventTriggerType.Drag, OnDrag);
        AddEventHandler(EventTriggerType.BeginDrag, OnDragStart);
        AddEventHandler(EventTriggerType.EndDrag, OnDragEnd);
        AddEventHandler(EventTriggerType.PointerDown, OnPointerDown);
        AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);
        UpdatePositions();
    }

    /// <summary>
    /// Reuses the object's EventTrigger or adds one, and appends a new entry on every call, so two
    /// calls for one type register the callback twice.
    /// </summary>
    private void AddEventHandler(EventTriggerType triggerType, UnityAction<BaseEventData> callback)
    {
        var eventTrigger = GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = gameObject.AddComponent<EventTrigger>();
        }
        if (eventTrigger.triggers == null)
        {
            eventTrigger.triggers = new List<EventTrigger.Entry>();
        }
        var entry = new EventTrigger.Entry() { eventID = triggerType };
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(callback);
        eventTrigger.triggers.Add(entry);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time - _lastExpandTime < ExpandDuration)
        {
            UpdatePositions();
        }
    }

    /// <summary>
    /// Items stack downward, each Spacing below the previous one's bottom and shifted up by
    /// _scrollPosition. Example with Spacing 5 and heights 40 and 60: the anchored y values are -5
    /// and -50, and pos ends at -115.
    /// </summary>
    public void UpdatePositions()
    {
        if (Items.Length == 0)
        {
            return;
        }

        // local anchor position of current rect transforms
        float pos = 0;
        foreach (var t in Items)
        {
            // Find the max height of the item
            float height = 0;
            // GetComponentsInChildren includes the item itself, so its height is the tallest of
            // the item and all its descendants.
            RectTransform[] children = t.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform child in children)
            {
                if (child.rect.height > height)
                {
                    height = child.rect.height;
                }
            }

            // Decrease the Y position by the spacing
            pos -= Spacing;
            
            // Set the anchor Y position of the item
            Vector2 v = t.anchoredPosition;
            v.y = pos + _scrollPosition;
            t.anchoredPosition = v;

            // Decrease the anchor Y position by the height of the item
            pos -= height;
        }

        if (_rectTransform == null)
        {
            return;
        }

        // Calculate the total height of the menu
        _totalHeight = -pos - _rectTransform.rect.height;
        if (_totalHeight < 0)
        {
            _totalHeight = 0;
        }
    }

    public void OnPointerDown(BaseEventData baseEventData)
    {
        PointerEventData eventData = (PointerEventData)baseEventData;
        _clickPos = transform.InverseTransformPoint(eventData.position);
    }

    public void OnPointerUp(BaseEventData baseEventData)
    {
        PointerEventData eventData = (PointerEventData)baseEventData;
        Vector2 currPos = transform.InverseTransformPoint(eventData.position);
        // A move of more than 5 units between down and up, both converted with
        // InverseTransformPoint, counts as a drag, not a tap.
        if ((currPos - _clickPos).magnitude > 5)
        {
            // The cursor moved 5 pixels since the pointer down event
            return;
        }

        // The cursor hasn't moved - check to see which item was clicked
        foreach (var listItem in Items)
        {
            Animator t = listItem.GetComponentInChildren<Animator>();
            // Tapping the expanded item again changes nothing. While nothing is expanded, items
            // without an Animator are also skipped here, since both sides are null.
            if (t == _expandedItem)
            {
                continue;
            }

            RectTransform[] children = listItem.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform child in children)
            {
                // The tap is tested against each descendant's rect in that child's own local
                // space, and the first hit decides.
                if (child.rect.Contains(child.InverseTransformPoint(eventData.position)))
                {
                    // The item was clicked - expand it
                    if (t != null)
                    {
                        if (_expandedItem != null)
                        {
                            _expandedItem.SetBool("IsExpanded", false);
                        }
                        _expandedItem = t;
                        t.SetBool("IsExpanded", true);
                        _lastExpandTime = Time.time;
                    }
                    // A hit on an item with no Animator still ends the search, leaving the
                    // expanded item as it was.
                    return;
                }
            }
        }
    }
    
    public void OnDragStart(BaseEventData baseEventData)
    {
        PointerEventData eventData = (PointerEventData)baseEventData;
        Vector2 v = transform.InverseTransformPoint(eventData.position);
        _lastPosY = v.y;
    }

    public void OnDrag(BaseEventData baseEventData)
    {
        PointerEventData eventData = (PointerEventData)baseEventData;
        Vector2 currPos = transform.InverseTransformPoint(eventData.position);
        // Dragging upward raises _scrollPosition, which moves every item up in UpdatePositions.
        _scrollPosition += currPos.y - _lastPosY;
        _lastPosY = currPos.y;

        // Clamp scroll position
        if (_scrollPosition < 0)
        {
            _scrollPosition = 0;
        }

        if (_scrollPosition > _totalHeight)
        {
            _scrollPosition = _totalHeight;
        }
        UpdatePositions();
    }

    public void OnDragEnd(BaseEventData baseEventData)
    {

    }
}
