using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaTo
{
    /// <summary>
    /// Holds a rotation as an absolute setting plus a relative step; the relative part is what
    /// getRelativeRotation works out against the previous rotation in an action list.
    /// </summary>
    public class RotationValue
    {
        int abs, rel;

        public int Absolute
        {
            get { return abs; }
            set { abs = value; }
        }

        public int Relative
        {
            get { return rel; }
            set { rel = value; }
        }
    }

    /// <summary>
    /// Bundles a colour type with its threshold, so that GetLastValue can return both as one value
    /// for a ColorType action.
    /// </summary>
    public class ColorInfo
    {
        string colorType;
        int threshold;

        public string ColorType
        {
            get { return colorType; }
            set { colorType = value; }
        }

        public int Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }
    }

    /// <summary>
    /// One entry in an ordered list of image edits; the static helpers below append to, merge into
    /// and query such lists, which are kept in the order the edits were made.
    /// </summary>
    public class Action
    {
        private ActionType actionType;

        public ActionType ActionType
        {
            get { return actionType; }
            private set { actionType = value; }
        }

        /// <summary>
        /// The runtime type depends on ActionType: Rotation values are cast to RotationValue below,
        /// so a Rotation action must carry a RotationValue.
        /// </summary>
        private object value;

        public object Value
        {
            get { return this.value; }
            private set { this.value = value; }
        }

        private bool isValueEqualType()
        {
            if (ActionType == ActionType.Brightness)
                return true;
            if (ActionType == ActionType.Contrast)
                return true;
            if (ActionType == ActionType.ColorType)
                return true;
            if (ActionType == ActionType.Threshold)
                return true;
            if (ActionType == ActionType.Saturation)
                return true;
            if (ActionType == ActionType.Rotation)
                return true;
            if (ActionType == ActionType.Deskew)
                return true;
            return false;
        }

        public Action(ActionType actionType, object value)
        {
            if (!isValueEqualType())
            {
                string msg = "value object doesn't match action type";
                throw new m.ScanException(msg);
            }
            else
            {
                this.ActionType = actionType;
                Value = value;
            }
        }

        /// <summary>
        /// True when a ColorType action appears anywhere before the last entry, e.g. [ColorType,
        /// Brightness] and [ColorType, ColorType] give true, while [Brightness, ColorType] gives
        /// false because its only ColorType is the last one.
        /// </summary>
        public static bool ToDisableControlType(List<Action> actions)
        {
            if (actions.Count < 2)
                return false;

            Action lastAction = actions[actions.Count - 1];
            int cntColorType = actions.FindAll(delegate(Action a) { return a.ActionType == ActionType.ColorType; }).Count;
            return (lastAction.ActionType == ActionType.ColorType && cntColorType > 1) ||
                   (lastAction.ActionType != ActionType.ColorType && cntColorType > 0);
        }

        /// <summary>
        /// Returns the value of the most recent action of the given type, or the matching setting
        /// from bitmapInfo when the list has none; the result is null for a type the switch doesn't
        /// cover.
        /// </summary>
        public static object GetLastValue(BitmapInfo bitmapInfo, List<Action> actionList, ActionType actionType)
        {
            Action action = actionList.FindLast(delegate(Action a) { return a.ActionType == actionType; });

            if (action == null)
                switch (actionType)
                {
                    case ActionType.Brightness:
                        return bitmapInfo.Brightness;
                    case ActionType.Contrast:
                        return bitmapInfo.Contrast;
                    case ActionType.ColorType:
                        // ColorType falls back to the bitmap's colour type and threshold together,
                        // matching the shape of a stored ColorType value.
                        ColorInfo ci = new ColorInfo();
                        ci.ColorType = bitmapInfo.ColorType;
                        ci.Threshold = bitmapInfo.Threshold;
                        return ci;
                    case ActionType.Deskew:
                        return bitmapInfo.Deskew;
                    case ActionType.Threshold:
                        return bitmapInfo.Threshold;
                    case ActionType.Rotation:
                        // With no rotation in the list, Absolute and Relative both take the
                        // bitmap's rotation.
                        RotationValue rv = new RotationValue();
                        rv.Absolute = bitmapInfo.Rotation;
                        rv.Relative = bitmapInfo.Rotation;
                        return rv;
                    case ActionType.Saturation:
                        return bitmapInfo.Saturation;
                }
            else
                return action.Value;

            return null;
        }

        /// <summary>
        /// Searches backwards from the second-to-last entry, so the last action is skipped; callers
        /// rely on this when the last entry is the rotation being replaced.
        /// </summary>
        private static RotationValue getRecentRotationValue(List<Action> actionList)
        {
            for (int i = (actionList.Count - 2); i > -1; i--)
            {
                if (actionList[i].ActionType == ActionType.Rotation)
                    return (RotationValue)actionList[i].Value;
            }

            return null;
        }

        /// <summary>
        /// Counts forward from valueAbsolute to actionAbsolute and wraps past 4, e.g. (1, 3) gives
        /// 2 and (3, 1) gives 4 - 3 + 1 = 2.
        /// </summary>
        private static int getRelativeRotation(int valueAbsolute, int actionAbsolute)
        {
            if (valueAbsolute <= actionAbsolute)
                return (actionAbsolute - valueAbsolute);

            return (4 - valueAbsolute + actionAbsolute);
        }

        /// <summary>
        /// Builds a new RotationValue that keeps the action's absolute value and takes its relative
        /// step from the previous rotation's absolute value, or from 0 when there is no earlier
        /// rotation.
        /// </summary>
        private static RotationValue getRelativeRotation(List<Action> actionList, Action action)
        {
            RotationValue rotationValue = getRecentRotationValue(actionList);
            int valueAbsolute = rotationValue == null ? 0 : rotationValue.Absolute;
            RotationValue actionValue = (RotationValue)action.Value;

            RotationValue rv = new RotationValue();
            rv.Relative = getRelativeRotation(valueAbsolute, actionValue.Absolute);
            rv.Absolute = actionValue.Absolute;
            return rv;
        }

        /// <summary>
        /// Overwrites the value of the last entry only when it has the same type as action;
        /// otherwise the list is left unchanged and nothing is appended.
        /// </summary>
        public static void UpdateAction(List<Action> actionList, Action action)
        {
            //updates an action
            if (actionList.Count > 0)
            {
                Action lastAction = actionList[actionList.Count - 1];
                if (lastAction.ActionType == action.ActionType && action.isValueEqualType())
                {
                    // For a rotation, action.Value is replaced with the recomputed RotationValue
                    // before it is copied to the last entry.
                    if (action.ActionType == ActionType.Rotation)
                        action.Value = getRelativeRotation(actionList, action);

                    lastAction.Value = action.Value;
                }
            }
        }

        public static int CountRotationOperations(List<Action> actionList)
        {
            //counts the rotation operations
            int ret = 0;

            foreach (Action a in actionList)
            {
                if (a.ActionType == ActionType.Rotation)
                    ret++;
            }

            return ret;
        }

        /// <summary>
        /// Consecutive actions of one type merge into a single entry, so repeated slider moves
        /// leave one entry rather than many; a new type is appended.
        /// </summary>
        public static void AddAction(List<Action> actionList, Action action)
        {
            if (actionList.Count > 0)
            {
                Action lastAction = actionList[actionList.Count - 1];
                if (lastAction.ActionType == action.ActionType && action.isValueEqualType())
                {
                    if (action.ActionType == ActionType.Rotation)
                    {
                        // If the last entry is the only rotation in the list, the incoming value
                        // is stored unchanged; otherwise the relative step is measured from the
                        // earlier rotation.
                        if (CountRotationOperations(actionList) > 1)
                            lastAction.Value = getRelativeRotation(actionList, action);
                        else
                            lastAction.Value = action.Value;
                    }
                    else
                        lastAction.Value = action.Value;

                    // A merge never appends, so the list length is unchanged.
                    return;
                }

                // Here the last entry has a different type, so skipping it in
                // getRecentRotationValue loses nothing; an action added to an empty list keeps its
                // value exactly as given.
                if (action.ActionType == ActionType.Rotation)
                    action.Value = getRelativeRotation(actionList, action);
            }

            actionList.Add(action);
        }
    }

    public class CustomColorMatrix
    {
        private float[][] matrix;
        /// <summary>
        /// Must be set before Apply runs, because Apply reads it through the private getter; GDI+
        /// ColorMatrix expects a 5x5 array.
        /// </summary>
        public float[][] Matrix
        {
            private get { return matrix; }
            set { matrix = value; }
        }
        
        /// <summary>
        /// Returns a new bitmap of the same size with the colour matrix applied to every pixel, and
        /// disposes OriginalImage, so the caller must not use the argument afterwards; a null input
        /// returns null.
        /// </summary>
        public System.Drawing.Bitmap Apply(System.Drawing.Bitmap OriginalImage)
        {
            System.Drawing.Bitmap NewBitmap;
            System.Drawing.Graphics NewGraphics;

            if (OriginalImage == null)
            {
                return null;
            }

            NewBitmap = new System.Drawing.Bitmap(OriginalImage.Width, OriginalImage.Height);
            NewGraphics = System.Drawing.Graphics.FromImage(NewBitmap);

            // The nested finally blocks dispose the attributes and the Graphics even when drawing
            // throws, while NewBitmap is still returned to the caller, who then owns it.
            try
            {
                //Create the ColorMatrix using our 2d array
                System.Drawing.Imaging.ColorMatrix NewColorMatrix = new System.Drawing.Imaging.ColorMatrix(Matrix);

                System.Drawing.Imaging.ImageAttributes Attributes = new System.Drawing.Imaging.ImageAttributes();
                try
                {
                    //Set the color matrix object of the attributes object
                    Attributes.SetColorMatrix(NewColorMatrix);

                    //Draw the original bitem onto the new one using the new attribute object we just made
                    NewGraphics.DrawImage(OriginalImage, new System.Drawing.Rectangle(0, 0, OriginalImage.Width, OriginalImage.Height),
                                             0, 0, OriginalImage.Width, OriginalImage.Height, System.Drawing.GraphicsUnit.Pixel,
                                             Attributes);
                }
                finally
                {
                    //Dispose of image attributes
                    if (Attributes != null)
                    {
                        Attributes.Dispose();
                    }
                }
            }
            finally
            {
                //Dispose of graphics object
                if (NewGraphics != null)
                {
                    NewGraphics.Dispose();
                }
            }

            //Dispose of original bitmap
            OriginalImage.Dispose();

            //Return new bitmap
            return NewBitmap;
        }
    }
}
