/*
 * Integer grid coordinate with value equality, so positions can be used in collections, compared
 * with == and !=, and added or subtracted. The two-argument constructor puts z at 0.
 */
using System;

[System.Serializable]
public class Position
{
    public int x;
    public int y;
    public int z;

    public Position(int x, int y)
    {
        this.x = x;
        this.y = y;
        this.z = 0;
    }

    public Position(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    // Implement equality comparisons to use Contains and remove methods
    public override bool Equals(object obj)
    {
        // Only the exact Position type matches, so an object of a derived type is never equal.
        if (obj == null || GetType() != obj.GetType())
            return false;
        Position pos = (Position)obj;
        if (this.x == pos.x && this.y == pos.y && this.z == pos.z)
        {
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Equal positions always have equal sums, so this stays consistent with Equals; unequal
        // ones can collide, for example {1,2,0} and {0,3,0} both hash to 3.
        return (x + y + z).GetHashCode();
    }

    public static bool operator ==(Position position1, Position position2)
    {
        // Null is checked by reference first, so two nulls are equal, and a null on the left never
        // calls Equals.
        if (object.ReferenceEquals(position1, null))
        {
            return object.ReferenceEquals(position2, null);
        }
        return position1.Equals(position2);
    }

    public static bool operator !=(Position position1, Position position2)
    {
        return !(position1 == position2);
    }

    // Implement operator + and - to calculate sum and difference of two positions
    public static Position operator +(Position position1, Position position2)
    {
        return Add(position1, position2.x, position2.y, position2.z);
    }

    public static Position operator -(Position position1, Position position2)
    {
        // Subtraction adds the negated parts, for example {3,2,1} - {1,1,1} gives {2,1,0}.
        return Add(position1, -position2.x, -position2.y, -position2.z);
    }

    public static Position Add(Position position, int addValueX, int addValueY, int addValueZ)
    {
        return new Position(position.x + addValueX, position.y + addValueY, position.z + addValueZ);
    }

    // For checking bright and dark pits
    public static bool CheckIsSameXYCoor(Position position1, Position position2) {
        // Ignores z, so {1,2,0} and {1,2,5} count as the same.
        if (position1.x == position2.x && position1.y == position2.y) {
            return true;
        }

        return false;
    }

    public override string ToString()
    {
        // Prints like {1,2,3}.
        return "{" + x + ',' + y + ',' + z + "}";
    }
}
